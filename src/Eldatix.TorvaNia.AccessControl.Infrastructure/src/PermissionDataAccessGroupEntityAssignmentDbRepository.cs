/*
 * Persists the entities attached to a data access group assignment. Before the base class handles
 * an item, it resolves the item's internal assignment key through the group assignment repository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PermissionDataAccessGroupEntityAssignmentDbRepository : EntityDbRepository<PermissionDataAccessGroupEntityAssignment>, IPermissionDataAccessGroupEntityAssignmentRepository
    {
        private readonly IPermissionDataAccessGroupAssignmentRepository _groupAssignmentRepository;

        public PermissionDataAccessGroupEntityAssignmentDbRepository(DbContext context, IPermissionDataAccessGroupAssignmentRepository groupAssignmentRepository) : base(context)
        {
            _groupAssignmentRepository = groupAssignmentRepository;
        }

        protected override void UpdateInternalIds(PermissionDataAccessGroupEntityAssignment item)
        {
            // Always replaces the internal key with the InternalId of the assignment fetched by
            // DataAccessGroupAssignmentId, ignoring any value already present.
            item.InternalDataAccessGroupAssignmentId = _groupAssignmentRepository.Get(item.DataAccessGroupAssignmentId).InternalId;

            base.UpdateInternalIds(item);
        }
    }
}
