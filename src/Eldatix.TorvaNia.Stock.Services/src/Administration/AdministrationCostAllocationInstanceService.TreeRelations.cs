using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Comparison;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Service intended for Administration application data access.
    /// </summary>
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Builds the whole hierarchy in memory from four queries filtered by the set's ExternalId,
        /// then assembles nodes from lookups, so no query is issued per node.
        /// </summary>
        public IEnumerable<ClientCostAllocationInstance> GetHierarchy(string caSetId)
        {
            // Groups instances by parent id; ToLookup accepts the null key, so instances with no
            // parent form the root group read by CreateNodes(null).
            var instances = Repository.Get().Where(x => x.Definition.Level.Set.ExternalId == caSetId)
                .Select(x => new
                {
                    InternalId = x.InternalId,
                    InternalParentId = x.InternalParentId,
                    Value = x.Definition.Value,
                    Name = x.Definition.Level.LevelType.Name
                }).ToLookup(x => x.InternalParentId, x => new {x.InternalId, x.Value, x.Name});

            // The relation lookups are keyed by instance internal id, and a missing key gives an
            // empty sequence, so a node with no relations gets empty Items, Users or UserGroups
            // arrays.
            var itemRelations = _itemRelationService.Get()
                .Where(x => x.CostAllocationInstance.Definition.Level.Set.ExternalId == caSetId)
                .Select(x => new {x.CostAllocationInstanceInternalId, x.ItemId}).ToLookup(x => x.CostAllocationInstanceInternalId);

            var userRelations = _userRelationService.Get()
                .Where(x => x.CostAllocationInstance.Definition.Level.Set.ExternalId == caSetId)
                .Select(x => new { x.CostAllocationInstanceInternalId, x.UserId }).ToLookup(x => x.CostAllocationInstanceInternalId);

            var userGroupRelations = _userGroupRelationService.Get()
                .Where(x => x.CostAllocationInstance.Definition.Level.Set.ExternalId == caSetId)
                .Select(x => new { x.CostAllocationInstanceInternalId, x.UserGroupId }).ToLookup(x => x.CostAllocationInstanceInternalId);

            // The tree from the top-level instances (null parent, an empty ParentId) down, each node with its value,
            // its step and the items, users and user groups related to it.
            IEnumerable<ClientCostAllocationInstance> CreateNodes(int? parentId) => instances[parentId]
                .Select(x => new ClientCostAllocationInstance
                {
                    Id = x.InternalId.ToString(),
                    ParentId = parentId?.ToString() ?? string.Empty,
                    DefinitionName = x.Value,
                    LevelType = x.Name,
                    Value = x.Value,
                    StepType = x.Name,
                    Items = itemRelations[x.InternalId].Select(r => new ClientCostAllocationInstanceRelations { Id = r.ItemId }).ToArray(),
                    Users = userRelations[x.InternalId].Select(r => new ClientCostAllocationInstanceRelations { Id = r.UserId }).ToArray(),
                    UserGroups = userGroupRelations[x.InternalId].Select(r => new ClientCostAllocationInstanceRelations { Id = r.UserGroupId }).ToArray(),
                    Instances = CreateNodes(x.InternalId),
                })
                .ToArray();

            // Recursion is eager because every level ends in ToArray; only instances reachable
            // from a null parent through this lookup appear in the result.
            return CreateNodes(null);
        }

        public IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForUser(string userId, string userGroupId, string caSetId)
        {
            // No item id is passed, so only the user and user group drive the access flags.
            var allInstances = GetAllTreeInstances(caSetId, null, userId, userGroupId);
            // Roots are the null-key group sorted alphanumerically ignoring case, and depth starts
            // at 0.
            var allTreeItems = CreateTreeItems(allInstances, 0, allInstances[null].OrderByAlphaNumeric(x => x.DefinitionName, StringComparer.InvariantCultureIgnoreCase).ToArray(), accessible: true, lastHierarchyLevelId: GetLastHierarchyLevelId(caSetId), hasAccessProvider: (unit) =>
            {
                // A direct user link outranks a group link: HasUsers true gives YesUser even when
                // HasUserGroups is also true; HasUsers false with HasUserGroups false gives No,
                // while HasUsers null (and no group) gives NoGroup.
                if (unit.HasUsers == true)
                    return AccessType.YesUser;
                if (unit.HasUserGroups == true)
                    return AccessType.YesGroup;
                if (unit.HasUsers == null)
                    return AccessType.NoGroup;

                return AccessType.No;
            }, predicate: (treeItem) => treeItem.CompleteState == CompleteState.Complete);

            return allTreeItems;
        }

        public IEnumerable<CostAllocationInstanceTreeView> AssignUser(string instanceId,  string userId, string userGroupId)
        {
            // The set id is resolved from the instance before the relation is written, and that
            // set scopes the rebuilt view.
            string caSetId = GetSetId(instanceId);
            var relation = new CostAllocationInstanceUserRelation()
            {
                CostAllocationInstanceId = instanceId,
                UserId = userId
            };
            _userRelationService.Add(relation);

            // The whole tree for the set is rebuilt, then cut down to the assigned instance and
            // its descendants.
            var allTreeItems = GetTreeViewsForUser(userId, userGroupId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        public IEnumerable<CostAllocationInstanceTreeView> RemoveUser(string instanceId, string userId, string userGroupId)
        {
            string caSetId = GetSetId(instanceId);
            // With a null instanceId the filter matches the user's relations on every instance,
            // all of which are deleted, and FilterSubtree then returns an empty sequence.
            var relations = _userRelationService.Get()
                .Where(x => (instanceId == null || x.CostAllocationInstanceId == instanceId) && x.UserId == userId)
                .ToArray();

            foreach (var relation in relations)
                _userRelationService.Delete(relation);

            var allTreeItems = GetTreeViewsForUser(userId, userGroupId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        /// <summary>
        /// Deletes each given relation in turn and returns nothing, so callers get no refreshed
        /// tree.
        /// </summary>
        public void RemoveManyUsers(IReadOnlyCollection<CostAllocationInstanceUserRelation> userRelations)
        {
            foreach (var relation in userRelations)
            {
                _userRelationService.Delete(relation);
            }
        }

        public IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForUserGroup(string userGroupId, string caSetId)
        {
            var allInstances = GetAllTreeInstances(caSetId, null, null, userGroupId);
            var allTreeItems = CreateTreeItems(allInstances, 0, allInstances[null].OrderByAlphaNumeric(x => x.DefinitionName, StringComparer.InvariantCultureIgnoreCase).ToArray(), accessible: true, lastHierarchyLevelId: GetLastHierarchyLevelId(caSetId), hasAccessProvider: (unit) =>
            {
                // Only HasUserGroups is read: false gives No, true gives YesUser, and null gives
                // NoGroup.
                if (unit.HasUserGroups == false)
                    return AccessType.No;
                if (unit.HasUserGroups == true)
                    return AccessType.YesUser;

                return AccessType.NoGroup;
            }, predicate: (treeItem) => treeItem.CompleteState == CompleteState.Complete);

            return allTreeItems;
        }

        public IEnumerable<CostAllocationInstanceTreeView> AssignUserGroup(string instanceId, string userGroupId)
        {
            string caSetId = GetSetId(instanceId);
            var relation = new CostAllocationInstanceUserGroupRelation()
            {
                CostAllocationInstanceId = instanceId,
                UserGroupId = userGroupId
            };
            _userGroupRelationService.Add(relation);

            var allTreeItems = GetTreeViewsForUserGroup(userGroupId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        public IEnumerable<CostAllocationInstanceTreeView> RemoveUserGroup(string instanceId, string userGroupId)
        {
            string caSetId = GetSetId(instanceId);
            var relations = _userGroupRelationService.Get()
                .Where(x => (instanceId == null || x.CostAllocationInstanceId == instanceId) && x.UserGroupId == userGroupId)
                .ToArray();

            foreach (var relation in relations)
                _userGroupRelationService.Delete(relation);

            var allTreeItems = GetTreeViewsForUserGroup(userGroupId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        public void RemoveManyUserGroups(IReadOnlyCollection<CostAllocationInstanceUserGroupRelation> groupRelations)
        {
            foreach (var groupRelation in groupRelations)
            {
                _userGroupRelationService.Delete(groupRelation);
            }
        }

        public IEnumerable<CostAllocationInstanceTreeView> GetTreeViewsForItem(string itemId, string caSetId)
        {
            var allInstances = GetAllTreeInstances(caSetId, itemId, null, null);
            // Here the roots are materialized before sorting, and the sorted sequence is passed
            // without a second ToArray.
            var allTreeItems = CreateTreeItems(allInstances, 0, allInstances[null].ToArray().OrderByAlphaNumeric(x => x.DefinitionName, StringComparer.InvariantCultureIgnoreCase), accessible: true, lastHierarchyLevelId: GetLastHierarchyLevelId(caSetId), hasAccessProvider: (unit) =>
            {
                // Same three-way mapping as for user groups, driven by HasItems.
                if (unit.HasItems == false)
                    return AccessType.No;
                if (unit.HasItems == true)
                    return AccessType.YesUser;

                return AccessType.NoGroup;
            }, predicate: (treeItem) => treeItem.CompleteState == CompleteState.Complete);

            return allTreeItems;
        }

        public IEnumerable<CostAllocationInstanceTreeView> AssignItem(string instanceId, string itemId)
        {
            string caSetId = GetSetId(instanceId);
            var relation = new CostAllocationInstanceItemRelation()
            {
                CostAllocationInstanceId = instanceId,
                ItemId = itemId
            };

            _itemRelationService.Add(relation);

            var allTreeItems = GetTreeViewsForItem(itemId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        public IEnumerable<CostAllocationInstanceTreeView> RemoveItem(string instanceId, string itemId)
        {
            string caSetId = GetSetId(instanceId);
            // Single throws InvalidOperationException when no relation or more than one matches
            // this instance and item; the delete then goes by the relation's Id.
            var relation = _itemRelationService.Get().Single(x => x.CostAllocationInstanceId == instanceId && x.ItemId == itemId);
            _itemRelationService.Delete(relation.Id);

            var allTreeItems = GetTreeViewsForItem(itemId, caSetId);
            return FilterSubtree(allTreeItems, instanceId);
        }

        /// <summary>
        /// Expects the list in an order where each node is followed directly by its descendants,
        /// each having a greater Level than the node.
        /// </summary>
        private IEnumerable<CostAllocationInstanceTreeView> FilterSubtree(IEnumerable<CostAllocationInstanceTreeView> all, string instanceId)
        {
            if (string.IsNullOrWhiteSpace(instanceId))
                return Enumerable.Empty<CostAllocationInstanceTreeView>();

            // For levels A0, B1, C2, D1 and instanceId B, SkipWhile starts at B, B's level is 1,
            // and TakeWhile keeps B and C, stopping at D.
            var array = all
                .SkipWhile(x => x.Id != instanceId)
                .ToArray();
            // If instanceId is not in the list, the array is empty and this index throws
            // IndexOutOfRangeException.
            var level = array[0].Level;
            // The first element passes only through the Id test, because its Level equals level
            // and is not greater.
            return array
                .TakeWhile(x => x.Id == instanceId || x.Level > level).ToArray();

        }

        public IEnumerable<CostAllocationInstanceTreeView> Copy(string parentInstanceId, string[] instanceIds)
        {
            HashSet<string> copiedIds;
            // Loading and copying both run while the disabler is held; it is disposed before the
            // tree views are read below.
            using (_materializeCostAllocationsHandler.GetDisabler())
            {
                var instances = Repository.Get()
                    .Where(x => instanceIds.Contains(x.Id))
                    .ToList();

                // CopyRecursively returns the ids of the created nodes, which are gathered in a
                // set for lookup.
                var copiedNodes = CopyRecursively(parentInstanceId, instances);

                copiedIds = new HashSet<string>(copiedNodes);
            }

            // The Where is deferred, so GetTreeViews is enumerated and filtered only when the
            // caller iterates the result.
            var all = GetTreeViews(null).Where(x => copiedIds.Contains(x.Id));

            return all;
        }
    }
}
