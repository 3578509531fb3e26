/*
 * Registers the three synchronized properties of PickListUserRelation: the user identifier and
 * both pick list identifiers. The base class gets the storage, a new EmptyValidationService and
 * the type's simple name.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickListUserRelationConfiguration : SynchronizationEntityConfiguration<PickListUserRelation>
    {
        public PickListUserRelationConfiguration(IDataTransferStorage<PickListUserRelation> service)
            : base(service, new EmptyValidationService<PickListUserRelation>(), typeof(PickListUserRelation).Name)
        {
            this.HasProperty(x => x.UserId);
            this.HasProperty(x => x.PickListId);
            this.HasProperty(x => x.PickListInternalId);
        }
    }
}
