/*
 * Declares which PickQuantityRestriction properties the synchronization base class handles,
 * passing the injected storage and validator straight through. None of the four properties is
 * marked required.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class PickQuantityRestrictionEntityConfiguration : SynchronizationEntityConfiguration<PickQuantityRestriction>
    {
        /// <summary>
        /// typeof(...).Name gives the unqualified type name, "PickQuantityRestriction", as the
        /// third base argument.
        /// </summary>
        public PickQuantityRestrictionEntityConfiguration(IDataTransferStorage<PickQuantityRestriction> service, IEntityValidationService<PickQuantityRestriction> validator) : base(service, validator, typeof(PickQuantityRestriction).Name)
        {
            HasProperty(x => x.ItemId);
            HasProperty(x => x.Name);
            HasProperty(x => x.Type);
            HasProperty(x => x.NumberOfPieces);
        }
    }
}
