/*
 * Persists assignments of privilege groups to access permissions. In UpdateInternalIds it fills in
 * the internal permission and privilege group keys from their repositories and then passes the
 * item on to the base class.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PermissionPrivilegeGroupAssignmentDbRepository : EntityDbRepository<PermissionPrivilegeGroupAssignment>, IPermissionPrivilegeGroupAssignmentRepository
    {
        private readonly IAccessPermissionsRepository _accessPermissionsRepository;
        private readonly IPrivilegeGroupRepository _privilegeGroupRepository;

        public PermissionPrivilegeGroupAssignmentDbRepository(DbContext context, IAccessPermissionsRepository accessPermissionsRepository, IPrivilegeGroupRepository privilegeGroupRepository) : base(context)
        {
            _accessPermissionsRepository = accessPermissionsRepository;
            _privilegeGroupRepository = privilegeGroupRepository;
        }

        protected override void UpdateInternalIds(PermissionPrivilegeGroupAssignment item)
        {
            // A key above 0 is kept. Otherwise it is looked up by AccessPermissionsId: a match
            // gives that record's InternalId, and no match gives the default value, such as 0.
            item.InternalAccessPermissionsId = item.InternalAccessPermissionsId > 0
                ? item.InternalAccessPermissionsId
                : _accessPermissionsRepository.Get().Where(x => x.Id == item.AccessPermissionsId).Select(x => x.InternalId).SingleOrDefault();

            // The privilege group key follows the same rule, matched on PrivilegeGroupId.
            // SingleOrDefault throws if more than one group matches.
            item.InternalPrivilegeGroupId = item.InternalPrivilegeGroupId > 0
                ? item.InternalPrivilegeGroupId
                : _privilegeGroupRepository.Get().Where(x => x.Id == item.PrivilegeGroupId).Select(x => x.InternalId).SingleOrDefault();

            base.UpdateInternalIds(item);
        }
    }
}
