/*
 * Persists links between privileges and privilege group assignments. Before the base class handles
 * an item, it resolves the internal privilege key and the internal group assignment key from their
 * repositories.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PrivilegeGroupPrivilegeAssignmentDbRepository : EntityDbRepository<PrivilegeGroupPrivilegeAssignment>, IPrivilegeGroupPrivilegeAssignmentRepository
    {
        private readonly IPermissionPrivilegeGroupAssignmentRepository _permissionPrivilegeGroupAssignmentRepository;
        private readonly IPrivilegeRepository _privilegeRepository;

        public PrivilegeGroupPrivilegeAssignmentDbRepository(DbContext context, IPermissionPrivilegeGroupAssignmentRepository permissionPrivilegeGroupAssignmentRepository, IPrivilegeRepository privilegeRepository) : base(context)
        {
            _permissionPrivilegeGroupAssignmentRepository = permissionPrivilegeGroupAssignmentRepository;
            _privilegeRepository = privilegeRepository;
        }

        protected override void UpdateInternalIds(PrivilegeGroupPrivilegeAssignment item)
        {
            // A positive InternalPrivilegeId is kept. Otherwise the privilege whose Id equals
            // PrivilegeId provides it, and no match yields the default value, such as 0.
            item.InternalPrivilegeId = item.InternalPrivilegeId > 0 ? item.InternalPrivilegeId : _privilegeRepository.Get().Where(x => x.Id == item.PrivilegeId).Select(x => x.InternalId).SingleOrDefault();
            // The same rule applies to the assignment key, matched on PrivilegeGroupAssignmentId.
            // A duplicate match makes SingleOrDefault throw.
            item.InternalPrivilegeGroupAssignmentId = item.InternalPrivilegeGroupAssignmentId > 0 ? item.InternalPrivilegeGroupAssignmentId : _permissionPrivilegeGroupAssignmentRepository.Get().Where(x => x.Id == item.PrivilegeGroupAssignmentId).Select(x => x.InternalId).SingleOrDefault();

            base.UpdateInternalIds(item);
        }
    }
}
