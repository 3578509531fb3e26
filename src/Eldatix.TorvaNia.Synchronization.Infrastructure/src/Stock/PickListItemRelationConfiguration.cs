/*
 * Registers the five synchronized properties of PickListItemRelation: the item, its picked and
 * requested quantities, and both pick list identifiers. The base class receives the storage, a new
 * EmptyValidationService and the type's simple name, and no property carries a version marker.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickListItemRelationConfiguration : SynchronizationEntityConfiguration<PickListItemRelation>
    {
        public PickListItemRelationConfiguration(IDataTransferStorage<PickListItemRelation> service)
            : base(service, new EmptyValidationService<PickListItemRelation>(), typeof(PickListItemRelation).Name)
        {
            this.HasProperty(x => x.ItemId);
            this.HasProperty(x => x.PickedQuantity);
            this.HasProperty(x => x.QuantityForPick);
            this.HasProperty(x => x.PickListId);
            this.HasProperty(x => x.PickListInternalId);
        }
    }
}
