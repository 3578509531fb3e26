/*
 * Configures ShiftQuantityRestriction for synchronization with the same four properties as the
 * pick restriction, plus the From and To bounds.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class ShiftQuantityRestrictionEntityConfiguration : SynchronizationEntityConfiguration<ShiftQuantityRestriction>
    {
        public ShiftQuantityRestrictionEntityConfiguration(IDataTransferStorage<ShiftQuantityRestriction> service, IEntityValidationService<ShiftQuantityRestriction> validator) : base(service, validator, typeof(ShiftQuantityRestriction).Name)
        {
            HasProperty(x => x.ItemId);
            HasProperty(x => x.Name);
            HasProperty(x => x.Type);
            HasProperty(x => x.NumberOfPieces);
            // From and To are the only properties here chained with IsRequired; the four above
            // carry no such marking.
            HasProperty(x => x.From).IsRequired();
            HasProperty(x => x.To).IsRequired();
        }
    }
}
