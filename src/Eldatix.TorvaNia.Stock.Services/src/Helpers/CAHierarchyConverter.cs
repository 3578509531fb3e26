/*
 * Converts cost allocation instance trees into flat export rows and turns a flat row back into a
 * tree. Each export method walks every top-level instance depth-first through
 * ReadNextHierarchyLevel. A per-root HierarchyContext records the value at each depth, and rows of
 * up to eight level columns go into one list shared by all roots. The plain export emits one row
 * per leaf, while the restriction exports emit one row per related item, user or group at any
 * node. ExportToClientInstances rebuilds a single-branch chain from one row and attaches the given
 * relations to its deepest node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    public static class CAHierarchyConverter
    {
        /// <summary>
        /// Rows come out in depth-first order, one per leaf; a top-level instance with no children
        /// yields a single row holding only its own value, and empty input returns an empty list.
        /// </summary>
        public static IEnumerable<ImportExportCostAllocationHierarchy> ClienInstancesToExport(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetExternalId)
        {
            int level = 1;
            var retList = new List<ImportExportCostAllocationHierarchy>();

            foreach (var clientInstance in clientInstances)
            {
                // A fresh context per root stops path values from one tree leaking into the next,
                // while ExportList points at the shared retList so rows from all roots collect in
                // one list.
                var hierarchyContext = new HierarchyContext { SetID = caSetExternalId, ExportList = retList };
                hierarchyContext.Values[level] = clientInstance.Value;

                // The recursion's level argument is the next depth to fill, so the current node
                // sits at level - 1; passing level + 1 here puts the root at depth 1.
                ReadNextHierarchyLevel(clientInstance, hierarchyContext, level + 1, HierarchyType.Single);
            }

            return retList;
        }

        public static IEnumerable<ImportExportCostAllocationItemRestriction> ClienInstancesToItemRestrictionExport(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetExternalId)
        {
            int level = 1;
            var retList = new List<ImportExportCostAllocationItemRestriction>();

            foreach (var clientInstance in clientInstances)
            {
                // Restriction rows are filled by copying properties from a hierarchy row, so
                // restriction contexts need a Copier; the plain export leaves it null and never
                // reaches CopyProperties.
                var hierarchyContext = new HierarchyContext { SetID = caSetExternalId, ExportItemRestrictionList = retList, Copier = new ObjectCopier(true) };
                hierarchyContext.Values[level] = clientInstance.Value;

                ReadNextHierarchyLevel(clientInstance, hierarchyContext, level + 1, HierarchyType.ItemRestrictions);
            }

            return retList;
        }
        public static IEnumerable<ImportExportCostAllocationUserRestriction> ClienInstancesToUserRestrictionExport(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetExternalId)
        {
            int level = 1;
            var retList = new List<ImportExportCostAllocationUserRestriction>();

            foreach (var clientInstance in clientInstances)
            {
                var hierarchyContext = new HierarchyContext { SetID = caSetExternalId, ExportUserRestrictionList = retList, Copier = new ObjectCopier(true) };
                hierarchyContext.Values[level] = clientInstance.Value;

                ReadNextHierarchyLevel(clientInstance, hierarchyContext, level + 1, HierarchyType.UserRestrictions);
            }

            return retList;
        }
        public static IEnumerable<ImportExportCostAllocationGroupRestriction> ClienInstancesToGroupRestrictionExport(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetExternalId)
        {
            int level = 1;
            var retList = new List<ImportExportCostAllocationGroupRestriction>();

            foreach (var clientInstance in clientInstances)
            {
                var hierarchyContext = new HierarchyContext { SetID = caSetExternalId, ExportGroupRestrictionList = retList, Copier = new ObjectCopier(true) };
                hierarchyContext.Values[level] = clientInstance.Value;

                ReadNextHierarchyLevel(clientInstance, hierarchyContext, level + 1, HierarchyType.GroupRestrictions);
            }

            return retList;
        }

        /// <summary>
        /// Blank levels are skipped without breaking the chain: with CAHierarchy2 set, CAHierarchy3
        /// blank and CAHierarchy4 set, the level-4 value becomes the child of the level-2 node yet
        /// takes the step name for level 4.
        /// </summary>
        public static IEnumerable<ClientCostAllocationInstance> ExportToClientInstances(ImportExportCostAllocationHierarchy importExportHierarchy, ICostAllocationHierarchyStore hierarchyStore, string itemExternalId, string userId, string userGroupId)
        {
            var retCAInstanse = new ClientCostAllocationInstance
            {
                StepType = hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 1),
                Value = importExportHierarchy.CAHierarchy
            };

            // parentCAInstance tracks the deepest node created so far; each non-blank level is
            // hung below it and then becomes the new deepest node.
            var parentCAInstance = retCAInstanse;

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy2))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy2, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 2));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy3))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy3, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 3));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy4))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy4, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 4));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy5))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy5, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 5));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy6))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy6, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 6));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy7))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy7, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 7));
            }

            if (!string.IsNullOrWhiteSpace(importExportHierarchy.CAHierarchy8))
            {
                parentCAInstance = AddChildInstance(parentCAInstance, importExportHierarchy.CAHierarchy8, hierarchyStore.GetStepName(importExportHierarchy.SetExternalId, 8));
            }

            // Relations go on the deepest node only, each list holding just the one given id; a
            // blank id leaves that list as it was.
            if (!string.IsNullOrWhiteSpace(itemExternalId))
                parentCAInstance.Items = new[]
                {
                    new ClientCostAllocationInstanceRelations { Id = itemExternalId }
                };
            
            if (!string.IsNullOrWhiteSpace(userId))
                parentCAInstance.Users = new[]
                {
                    new ClientCostAllocationInstanceRelations { Id = userId }
                };

            if (!string.IsNullOrWhiteSpace(userGroupId))
                parentCAInstance.UserGroups = new[]
                {
                    new ClientCostAllocationInstanceRelations { Id = userGroupId }
                };


            // Only the root is returned, so the result always has exactly one element, with the
            // rest of the chain reached through Instances.
            return new[] { retCAInstanse };
        }

        #region Private

        /// <summary>
        /// Assigns a one-element array, replacing any children the parent already had, and returns
        /// the new node so the caller can continue the chain from it.
        /// </summary>
        private static ClientCostAllocationInstance AddChildInstance(ClientCostAllocationInstance parentInstance, string hierarchyValue, string stepTypeName)
        {
            var newInstance = new ClientCostAllocationInstance
            {
                StepType = stepTypeName,
                Value = hierarchyValue
            };

            parentInstance.Instances = new[]
                    {
                        newInstance
                    };
            return newInstance;
        }

        private enum HierarchyType
        {
            Single,
            ItemRestrictions,
            UserRestrictions,
            GroupRestrictions
        }

        /// <summary>
        /// Recursive walk: level is the depth for the children, so rows for CAInstance use level -
        /// 1. Example: root A (depth 1) with children B and C, and C with child D. Values[2]=B, B
        /// is a leaf, row A,B at depth 2; then Values[2]=C, Values[3]=D, D is a leaf, row A,C,D at
        /// depth 3.
        /// </summary>
        private static void ReadNextHierarchyLevel(ClientCostAllocationInstance CAInstance, HierarchyContext context, int level, HierarchyType hierarchyType)
        {
            // Only the list matching hierarchyType is read, so an item export ignores Users and
            // UserGroups; these rows are emitted at every node with relations, not only at leaves,
            // and carry the path down to that node.
            if (hierarchyType == HierarchyType.ItemRestrictions && CAInstance.Items?.Count() > 0)
            {
                foreach (var item in CAInstance.Items)
                    context.ExportItemRestrictionList.Add(CreateIEItemRestriction(context, level - 1, item.Id));
            }
            else if (hierarchyType == HierarchyType.UserRestrictions && CAInstance.Users?.Count() > 0)
            {
                foreach (var item in CAInstance.Users)
                    context.ExportUserRestrictionList.Add(CreateIEUserRestriction(context, level - 1, item.Id));
            }
            else if (hierarchyType == HierarchyType.GroupRestrictions && CAInstance.UserGroups?.Count() > 0)
            {
                foreach (var item in CAInstance.UserGroups)
                    context.ExportGroupRestrictionList.Add(CreateIEGroupRestriction(context, level - 1, item.Id));
            }

            // In Single mode only leaves produce rows; the restriction modes just stop here, since
            // their rows were already added above.
            if (CAInstance.Instances == null || CAInstance.Instances.Count() == 0)
            {
                if (hierarchyType == HierarchyType.Single)
                    context.ExportList.Add(CreateIEHierarchy(context, level - 1));

                return;
            }
            else
            {
                int childLevel = level + 1;
                foreach (var childInstance in CAInstance.Instances)
                {
                    // Values[level] is overwritten for each sibling, so deeper keys may still hold
                    // values from an earlier sibling's subtree; CreateIEHierarchy ignores them
                    // because it reads only keys up to the depth passed in.
                    context.Values[level] = childInstance.Value;

                    ReadNextHierarchyLevel(childInstance, context, childLevel, hierarchyType);
                }
            }
        }

        /// <summary>
        /// Column N is filled only when Values has key N and N &lt;= level, so a depth-3 row sets
        /// columns 1 to 3 and leaves 4 to 8 null; values at depth 9 or deeper are not written
        /// anywhere. Every call creates a new Guid for Id.
        /// </summary>
        private static ImportExportCostAllocationHierarchy CreateIEHierarchy(HierarchyContext context, int level)
        {
            return new ImportExportCostAllocationHierarchy
            {
                Id = Guid.NewGuid().ToString(),
                SetExternalId = context.SetID,
                CAHierarchy = context.Values.ContainsKey(1) && level >= 1 ? context.Values[1] : null,
                CAHierarchy2 = context.Values.ContainsKey(2) && level >= 2 ? context.Values[2] : null,
                CAHierarchy3 = context.Values.ContainsKey(3) && level >= 3 ? context.Values[3] : null,
                CAHierarchy4 = context.Values.ContainsKey(4) && level >= 4 ? context.Values[4] : null,
                CAHierarchy5 = context.Values.ContainsKey(5) && level >= 5 ? context.Values[5] : null,
                CAHierarchy6 = context.Values.ContainsKey(6) && level >= 6 ? context.Values[6] : null,
                CAHierarchy7 = context.Values.ContainsKey(7) && level >= 7 ? context.Values[7] : null,
                CAHierarchy8 = context.Values.ContainsKey(8) && level >= 8 ? context.Values[8] : null,
            };
        }

        /// <summary>
        /// Builds a hierarchy row for the current path, copies its properties onto the restriction
        /// row through the context's Copier, then sets the item id; the user and group variants
        /// below follow the same steps.
        /// </summary>
        private static ImportExportCostAllocationItemRestriction CreateIEItemRestriction(HierarchyContext context, int level, string itemId)
        {
            var hierarchy = CreateIEHierarchy(context, level);

            var newItem = new ImportExportCostAllocationItemRestriction();
            context.Copier.CopyProperties(hierarchy, newItem);
            newItem.ItemId = itemId;

            return newItem;
        }

        private static ImportExportCostAllocationUserRestriction CreateIEUserRestriction(HierarchyContext context, int level, string userId)
        {
            var hierarchy = CreateIEHierarchy(context, level);

            var newItem = new ImportExportCostAllocationUserRestriction();
            context.Copier.CopyProperties(hierarchy, newItem);
            newItem.UserId = userId;

            return newItem;
        }

        private static ImportExportCostAllocationGroupRestriction CreateIEGroupRestriction(HierarchyContext context, int level, string userGroupId)
        {
            var hierarchy = CreateIEHierarchy(context, level);

            var newItem = new ImportExportCostAllocationGroupRestriction();
            context.Copier.CopyProperties(hierarchy, newItem);
            newItem.GroupId = userGroupId;

            return newItem;
        }
        #endregion
    }


    /// <summary>
    /// Carries the state shared down one recursion: the set id stamped on every row, the output
    /// list for the running export mode (the other lists stay null), the current path values keyed
    /// by 1-based depth, and the copier used by restriction exports.
    /// </summary>
    public class HierarchyContext
    {
        public string SetID { get; set; }
        public List<ImportExportCostAllocationHierarchy> ExportList { get; set; }
        public List<ImportExportCostAllocationItemRestriction> ExportItemRestrictionList { get; set; }
        public List<ImportExportCostAllocationUserRestriction> ExportUserRestrictionList { get; set; }
        public List<ImportExportCostAllocationGroupRestriction> ExportGroupRestrictionList { get; set; }
        /// <summary>
        /// Get-only and initialized here, so every context starts with an empty path.
        /// </summary>
        public Dictionary<int, string> Values { get; } = new Dictionary<int, string>();
        public ObjectCopier Copier { get; set; }
    }
}
