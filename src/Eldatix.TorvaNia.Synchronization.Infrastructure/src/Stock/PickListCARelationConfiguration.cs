/*
 * Registers the six synchronized properties of PickListCARelation, passing the storage, a new
 * EmptyValidationService and the type's simple name to the base class. None of these properties
 * carries a version marker.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickListCARelationConfiguration : SynchronizationEntityConfiguration<PickListCARelation>
    {
        public PickListCARelationConfiguration(IDataTransferStorage<PickListCARelation> service)
            : base(service, new EmptyValidationService<PickListCARelation>(), typeof(PickListCARelation).Name)
        {
            this.HasProperty(x => x.CADefinitionId);
            this.HasProperty(x => x.CALevelId);
            this.HasProperty(x => x.Value);
            this.HasProperty(x => x.Order);
            // The relation refers to its pick list through both PickListId and PickListInternalId.
            this.HasProperty(x => x.PickListId);
            this.HasProperty(x => x.PickListInternalId);
        }
    }
}
