/*
 * Describes spare-part relations for synchronization. It registers the relation's own Id, the item
 * and the spare part (each as an Id plus InternalId pair), the quantity and the positions.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class SparePartRelationEntityConfiguration : SynchronizationEntityConfiguration<SparePartRelation>
    {
        public SparePartRelationEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<SparePartRelation> service, IEntityValidationService<SparePartRelation> validator)
            : base(service, validator, typeof(SparePartRelation).Name)
        {
            HasProperty(x => x.Id);
            HasProperty(x => x.ItemId);
            HasProperty(x => x.ItemInternalId);
            HasProperty(x => x.SparePartId);
            HasProperty(x => x.SparePartInternalId);
            HasProperty(x => x.Quantity);
            HasProperty(x => x.Positions);
        }
    }
}
