/*
 * Registers the three synchronized properties of PickListUserGroupRelation: the user group
 * identifier plus the pick list's PickListId and PickListInternalId. The base class gets the
 * storage, a new EmptyValidationService and the type's simple name.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickListUserGroupRelationConfiguration : SynchronizationEntityConfiguration<PickListUserGroupRelation>
    {
        public PickListUserGroupRelationConfiguration(IDataTransferStorage<PickListUserGroupRelation> service)
            : base(service, new EmptyValidationService<PickListUserGroupRelation>(), typeof(PickListUserGroupRelation).Name)
        {
            this.HasProperty(x => x.UserGroupId);
            this.HasProperty(x => x.PickListId);
            this.HasProperty(x => x.PickListInternalId);
        }
    }
}
