/*
 * Persists assignments of data access groups to access permissions. In UpdateInternalIds it fills
 * in both internal keys and then hands the item to the base class.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PermissionDataAccessGroupAssignmentDbRepository : EntityDbRepository<PermissionDataAccessGroupAssignment>, IPermissionDataAccessGroupAssignmentRepository
    {
        private readonly IAccessPermissionsRepository _accessPermissionsRepository;
        private readonly IDataAccessGroupRepository _accessGroupRepository;

        public PermissionDataAccessGroupAssignmentDbRepository(DbContext context, IAccessPermissionsRepository accessPermissionsRepository, IDataAccessGroupRepository accessGroupRepository) : base(context)
        {
            _accessPermissionsRepository = accessPermissionsRepository;
            _accessGroupRepository = accessGroupRepository;
        }

        protected override void UpdateInternalIds(PermissionDataAccessGroupAssignment item)
        {
            // A positive internal key is kept. Otherwise the key is looked up by
            // AccessPermissionsId: an item with InternalAccessPermissionsId 0 and a matching
            // record gets that record's InternalId, and one with no match gets the default value,
            // such as 0.
            item.InternalAccessPermissionsId = item.InternalAccessPermissionsId > 0
                ? item.InternalAccessPermissionsId
                : _accessPermissionsRepository.Get().Where(x => x.Id == item.AccessPermissionsId).Select(x => x.InternalId).SingleOrDefault();

            // The group key follows the same rule. SingleOrDefault throws if two groups share the
            // same DataAccessGroupId.
            item.InternalAccessGroupId = item.InternalAccessGroupId > 0
                ? item.InternalAccessGroupId
                : _accessGroupRepository.Get().Where(x => x.Id == item.DataAccessGroupId).Select(x => x.InternalId).SingleOrDefault();

            base.UpdateInternalIds(item);
        }
    }
}
