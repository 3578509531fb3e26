/*
 * Configures TimePeriodQuantityRestriction for synchronization. It registers the four properties
 * shared with the other quantity restrictions plus TimePeriodInTicks, and hands the storage and
 * validator unchanged to the base class.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class TimePeriodQuantityRestrictionEntityConfiguration : SynchronizationEntityConfiguration<TimePeriodQuantityRestriction>
    {
        public TimePeriodQuantityRestrictionEntityConfiguration(IDataTransferStorage<TimePeriodQuantityRestriction> service, IEntityValidationService<TimePeriodQuantityRestriction> validator) : base(service, validator, typeof(TimePeriodQuantityRestriction).Name)
        {
            HasProperty(x => x.ItemId);
            HasProperty(x => x.Name);
            HasProperty(x => x.Type);
            HasProperty(x => x.NumberOfPieces);
            // Unlike From and To in the shift restriction, this extra property is not chained with
            // IsRequired.
            HasProperty(x => x.TimePeriodInTicks);
        }
    }
}
