/*
 * Copies cost allocation instance trees and creates instances for definitions under a parent,
 * reusing any existing instance with the same parent and definition instead of adding a duplicate.
 * CopyRecursively walks a source tree depth first. It calls CreateCopy for each node and passes
 * the copy's id down as the parent for that node's children. CreateCopy finds or adds the
 * instance, then finds or adds its user, user group and item relations, keyed by the copy's id.
 * CreateMany applies the same lookup to each definition id and returns tree views only for the
 * instances it newly added.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Yields ids in pre-order, each copy's id before its descendants' ids, so a node A with
        /// children B and C gives A', B', C'. A null or empty collection ends the recursion.
        /// SelectMany is deferred, so no copying happens until the result is enumerated.
        /// </summary>
        private IEnumerable<string> CopyRecursively(string parentInstanceId, ICollection<CostAllocationInstance> instances)
        {
            if (instances == null || !instances.Any()) { return Enumerable.Empty<string>(); }
            return instances.SelectMany(instance =>
            {
                string newParentInstanceId = CreateCopy(instance, parentInstanceId).Id;
                IEnumerable<string> instancesIds = CopyRecursively(newParentInstanceId, instance.Children);
                return new string[] { newParentInstanceId }.Concat(instancesIds);
            });
        }

        private CostAllocationInstance CreateCopy(CostAllocationInstance instance, string parentId)
        {
            // Matching on parent and definition makes a repeated copy into the same parent reuse
            // the earlier instance.
            CostAllocationInstance copy = Get().FirstOrDefault(x => x.ParentId == parentId && x.DefinitionId == instance.DefinitionId)
                ?? new CostAllocationInstance { DefinitionId = instance.DefinitionId, ParentId = parentId };
            // An empty Id marks an instance that has not been stored yet; a found instance is left
            // as it is.
            if (string.IsNullOrEmpty(copy.Id))
            {
                Add(copy);
            }
            // Each relation is looked up by the copy's id and the same user, so copying again does
            // not add a second relation.
            foreach (CostAllocationInstanceUserRelation userRelation in instance.UserRelations)
            {
                CostAllocationInstanceUserRelation copyUserRelation = _userRelationService.Get()
                    .FirstOrDefault(x => x.CostAllocationInstanceId == copy.Id && x.UserId == userRelation.UserId)
                    ?? new CostAllocationInstanceUserRelation { CostAllocationInstanceId = copy.Id, UserId = userRelation.UserId };
                if (string.IsNullOrEmpty(copyUserRelation.Id))
                {
                    _userRelationService.Add(copyUserRelation);
                }
            }
            foreach (CostAllocationInstanceUserGroupRelation userGroupRelation in instance.UserGroupRelations)
            {
                CostAllocationInstanceUserGroupRelation copyUserGroupRelation = _userGroupRelationService.Get()
                    .FirstOrDefault(x => x.CostAllocationInstanceId == copy.Id && x.UserGroupId == userGroupRelation.UserGroupId)
                    ?? new CostAllocationInstanceUserGroupRelation { CostAllocationInstanceId = copy.Id, UserGroupId = userGroupRelation.UserGroupId };
                if (string.IsNullOrEmpty(copyUserGroupRelation.Id))
                {
                    _userGroupRelationService.Add(copyUserGroupRelation);
                }
            }
            foreach (CostAllocationInstanceItemRelation itemRelation in instance.ItemRelations)
            {
                CostAllocationInstanceItemRelation copyItemRelation = _itemRelationService.Get()
                    .FirstOrDefault(x => x.CostAllocationInstanceId == copy.Id && x.ItemId == itemRelation.ItemId)
                    ?? new CostAllocationInstanceItemRelation { CostAllocationInstanceId = copy.Id, ItemId = itemRelation.ItemId };
                if (string.IsNullOrEmpty(copyItemRelation.Id))
                {
                    _itemRelationService.Add(copyItemRelation);
                }
            }
            return copy;
        }

        public IEnumerable<CostAllocationInstanceTreeView> CreateMany(string parentInstanceId, string[] definitionIds)
        {
            // This Select is deferred, so each lookup runs during the loop below.
            IEnumerable<CostAllocationInstance> instances = definitionIds.Select(x =>
            {
                CostAllocationInstance instance = Get().FirstOrDefault(y => y.ParentId == parentInstanceId && y.DefinitionId == x)
                    ?? new CostAllocationInstance { ParentId = parentInstanceId, DefinitionId = x };
                return instance;
            });
            HashSet<string> instanceIds = new HashSet<string>();
            foreach (CostAllocationInstance instance in instances)
            {
                if (string.IsNullOrEmpty(instance.Id))
                {
                    Add(instance);
                    // Only ids of newly added instances are kept, so definitions that already had
                    // an instance under the parent are left out of the returned views.
                    instanceIds.Add(instance.Id);
                }
            }
            // Tree views are built from the root and filtered to the new ids.
            return GetTreeViews(null).Where(x => instanceIds.Contains(x.Id));
        }
    }
}
