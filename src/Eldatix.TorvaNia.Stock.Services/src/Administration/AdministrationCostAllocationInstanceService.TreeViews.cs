/*
 * Builds a cost allocation instance tree for an administration view. One repository query loads
 * every instance of a set and groups them by parent id. Root instances are sorted by definition
 * name and handed to CreateTreeItems together with the id of the deepest hierarchy level. That
 * method's output is then copied into fresh views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Comparison;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Passing a null caSetId loads instances of every set. The relation flags depend on the
        /// ids passed: with a null id, a flag is true when the instance has any non-deleted
        /// relation of that kind. With an id, the flag is null when there is no live relation.
        /// Otherwise it tells whether a live relation matches the id. For example, live item
        /// relations for items A and B with itemId C give false.
        /// </summary>
        private ILookup<string, CostAllocationInstanceTreeView> GetAllTreeInstances(string caSetId, string itemId = null, string userId = null, string userGroupId = null)
        {
            // The flag expressions run inside the repository query. ToArray then loads the
            // results, and the views are built in memory.
            var instances = Repository.Get().Where(x => caSetId == null || x.Definition.Level.SetId == caSetId)
                .Select(x => new
                {
                    x.Id,
                    x.ParentId,
                    x.Definition.Level.Order,
                    x.Definition.LevelId,
                    DefinitionName = x.Definition.Value,
                    x.DefinitionId,
                    x.Definition.AllowCustomValue,
                    HasItemRelations = itemId == null ? (bool?)x.ItemRelations.Any(y => !y.IsDeleted) : x.ItemRelations.Any(y => !y.IsDeleted) ? (bool?)x.ItemRelations.Any(y => !y.IsDeleted && y.ItemId == itemId) : (bool?)null,
                    HasUserRelations = userId == null ? (bool?)x.UserRelations.Any(y => !y.IsDeleted) : x.UserRelations.Any(y => !y.IsDeleted) ? (bool?)x.UserRelations.Any(y => !y.IsDeleted && y.UserId == userId) : (bool?)null,
                    HasUserGroupRelations = userGroupId == null ? (bool?)x.UserGroupRelations.Any(y => !y.IsDeleted) : x.UserGroupRelations.Any(y => !y.IsDeleted) ? (bool?)x.UserGroupRelations.Any(y => !y.IsDeleted && y.UserGroupId == userGroupId) : (bool?)null
                })
                .ToArray()
                .Select(x => new CostAllocationInstanceTreeView
                {
                    Id = x.Id,
                    ParentId = x.ParentId,
                    DefinitionId = x.DefinitionId,
                    DefinitionName = x.DefinitionName,
                    LevelId = x.LevelId,
                    Order = x.Order.Value,
                    HasItems = x.HasItemRelations,
                    HasUserGroups = x.HasUserGroupRelations,
                    HasUsers = x.HasUserRelations,
                    AllowCustomValue = x.AllowCustomValue
                })
                .ToLookup(ca => ca.ParentId);
            // The lookup is keyed by ParentId. Reading a key with no children gives an empty
            // sequence rather than an exception.
            return instances;
        }

        public IEnumerable<CostAllocationInstanceTreeView> GetTreeViews(string caSetId)
        {
            var allCaInstances = GetAllTreeInstances(caSetId);
            // Root instances are the ones whose ParentId is null. If there are none,
            // CreateTreeItems receives an empty array.
            var roots = allCaInstances[null];
            return CreateTreeItems(allCaInstances, 0, roots.OrderByAlphaNumeric(x => x.DefinitionName, StringComparer.InvariantCultureIgnoreCase).ToArray(), true, GetLastHierarchyLevelId(caSetId)).Select(x => new CostAllocationInstanceTreeView()
            {
                Id = x.Id,
                DefinitionId = x.DefinitionId,
                DefinitionName = x.DefinitionName,
                Level = x.Level,
                Order = x.Order, 
                CompleteState = x.CompleteState,
                HasItems = x.HasItems,
                HasUserGroups = x.HasUserGroups,
                HasUsers = x.HasUsers, 
                AllowCustomValue = x.AllowCustomValue
            });
        }

        /// <summary>
        /// Returns the id of the hierarchy-type level with the highest Order, or null if there is
        /// none. For example, hierarchy levels with orders 1, 2 and 3 yield the id of level 3.
        /// </summary>
        private string GetLastHierarchyLevelId(string caSetId)
        {
            var lastHierarchyLevel = _levelRepository.Get().Where(level => level.Type == Lookups.CostAllocationValueType.Hierarchy && (caSetId == null || level.SetId == caSetId)).OrderByDescending(level => level.Order).FirstOrDefault();
            return lastHierarchyLevel?.Id;
        }
    }
}
