/*
 * Declares the administration contract for cost allocation instances, combining the base instance
 * service with generic entity, read-only and many-entity services for CostAllocationInstance. The
 * single-target assign and remove members, copy and create-many all return
 * CostAllocationInstanceTreeView sequences, so callers get tree views back from the same call.
 * Hierarchy members are scoped by caSetId and exchange ClientCostAllocationInstance values, with
 * update, delete and restriction changes returning a string.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationCostAllocationInstanceService : ICostAllocationInstanceService,
        IEntityService<CostAllocationInstance>,
        IReadOnlyService<CostAllocationInstance>,
        IManyEntitiesService<CostAllocationInstance>
    {
        void CreateUnitsStructure(IEnumerable<string> definitionIds);
        IEnumerable<CostAllocationInstanceTreeView> GetTreeViews(string caSetId);
        /// <summary>
        /// A user is given together with a user group id, unlike AssignUserGroup, which takes only
        /// the group id.
        /// </summary>
        IEnumerable<CostAllocationInstanceTreeView> AssignUser(string instanceId, string userId, string userGroupId);
        IEnumerable<CostAllocationInstanceTreeView> AssignUserGroup(string instanceId, string userGroupId);
        IEnumerable<CostAllocationInstanceTreeView> AssignItem(string instanceId, string itemId);
        IEnumerable<CostAllocationInstanceTreeView> RemoveUser(string instanceId, string userId, string userGroupId);
        IEnumerable<CostAllocationInstanceTreeView> RemoveUserGroup(string instanceId, string userGroupId);
        IEnumerable<CostAllocationInstanceTreeView> RemoveItem(string instanceId, string itemId);
        /// <summary>
        /// Batch removal takes relation objects instead of ids and returns no tree views.
        /// </summary>
        void RemoveManyUsers(IReadOnlyCollection<CostAllocationInstanceUserRelation> userRelations);
        void RemoveManyUserGroups(IReadOnlyCollection<CostAllocationInstanceUserGroupRelation> groupRelations);
        IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForItem(string itemId, string caSetId);
        IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForUser(string userId, string userGroupId, string caSetId);
        IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForUserGroup(string userGroupId, string caSetId);
        /// <summary>
        /// Both copy and create-many place new instances under one parent instance id, taking
        /// existing instance ids or definition ids as arrays.
        /// </summary>
        IEnumerable<CostAllocationInstanceTreeView> Copy(string parentInstanceId, string[] instanceIds);
        IEnumerable<CostAllocationInstanceTreeView> CreateMany(string parentInstanceId, string[] definitionIds);
        IEnumerable<ClientCostAllocationInstance> GetHierarchy(string caSetId);
        string UpdateHierarchy(IEnumerable<ClientCostAllocationInstance> instances, string caSetId);
        string DeleteHierarchy(IEnumerable<ClientCostAllocationInstance> instances, string caSetId);
        /// <summary>
        /// RestrictionUpdateMode is passed alongside the client instances and the set id.
        /// </summary>
        string UpdateRestrictions(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetId, RestrictionUpdateMode mode);
    }
}
