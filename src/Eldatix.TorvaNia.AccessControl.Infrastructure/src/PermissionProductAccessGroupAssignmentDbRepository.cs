/*
 * Persists assignments that link an access permission to a product access group. Before the base
 * repository handles an item, it fills the item's two internal keys by looking up the referenced
 * permission and group through two injected repositories.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PermissionProductAccessGroupAssignmentDbRepository : EntityDbRepository<PermissionProductAccessGroupAssignment>, IPermissionProductAccessGroupAssignmentRepository
    {
        /// <summary>
        /// Together with the next field, used only to look up internal keys in UpdateInternalIds.
        /// </summary>
        private readonly IProductAccessGroupRepository _productAccessGroupRepository;
        private readonly IAccessPermissionsRepository _accessPermissionsRepository;

        public PermissionProductAccessGroupAssignmentDbRepository(DbContext dbContext, IProductAccessGroupRepository productAccessGroupRepository, IAccessPermissionsRepository accessPermissionsRepository) : base(dbContext)
        {
            _productAccessGroupRepository = productAccessGroupRepository;
            _accessPermissionsRepository = accessPermissionsRepository;
        }

        /// <summary>
        /// Both internal keys are always re-resolved through each repository's Get(id), replacing
        /// values already set. This differs from assignments that keep keys above zero.
        /// </summary>
        protected override void UpdateInternalIds(PermissionProductAccessGroupAssignment item)
        {
            // Each key needs its own Get call, so resolving one item costs two lookups.
            item.InternalAccessPermissionsId = _accessPermissionsRepository.Get(item.AccessPermissionsId).InternalId;
            item.InternalProductAccessGroupId = _productAccessGroupRepository.Get(item.ProductAccessGroupId).InternalId;

            // Called after both keys are set, so the base logic sees the resolved values.
            base.UpdateInternalIds(item);
        }
    }
}
