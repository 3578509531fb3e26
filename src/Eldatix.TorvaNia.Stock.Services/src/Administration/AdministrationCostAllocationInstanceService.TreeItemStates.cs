/*
 * Builds a flat, depth-first list of cost allocation instance tree views, where each entry is
 * followed by its whole subtree and carries computed access and completeness. CreateTreeItems
 * recurses through a lookup of children keyed by the parent's Id. It uses GetAccessType to narrow
 * access from parent to child and GetCompleteState to roll completeness up from direct children.
 * GetSetId separately reads one instance's set id from the repository.
 */
using Eldatix.TorvaNia.Infrastructure.Comparison;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Yields a parent first, then each child in alphanumeric, case-insensitive DefinitionName
        /// order, each followed by its own subtree. An Id with no entry in allInstances gives an
        /// empty group, which ends the recursion at leaves. The predicate filters every recursion
        /// level's output, so a parent's CompleteState counts only children that passed it.
        /// </summary>
        private IEnumerable<CostAllocationInstanceTreeView> CreateTreeItems(
            ILookup<string, CostAllocationInstanceTreeView> allInstances,
            int level,
            IEnumerable<CostAllocationInstanceTreeView> instances,
            bool accessible,
            string lastHierarchyLevelId,
            Func<CostAllocationInstanceTreeView, AccessType> hasAccessProvider = null,
            Func<CostAllocationInstanceTreeView, bool> predicate = null)
        {
            // With these defaults every item is kept and every instance counts as Available, so
            // access then depends only on the accessible flag.
            predicate ??= (treeItem) => true;
            hasAccessProvider ??= (instance) => AccessType.Available;

            // A null instances sequence gives an empty result instead of throwing.
            var accessibleUnits = instances?.SelectMany(instance =>
            {
                // Step 1: determine AccessType of root element itself.
                var accessType = GetAccessType(instance, accessible, hasAccessProvider);

                // Step 2: propagate accessibility to child element only if parent has accessibility based on direct or inherited permissions
                var childrenAccessibility = accessType == AccessType.Inherited || accessType == AccessType.Granted ? true : accessType == AccessType.Available;

                // Step 3: traverse and evaluate all children
                var children = allInstances[instance.Id];
                // Only Inherited, Granted or Available pass true to the children. NotAvailable or
                // NotGranted pass false, so the whole subtree then ends up NotGranted or
                // NotAvailable. ToArray builds the subtree once, because it is read both for
                // CompleteState and for the concatenation below.
                var processedUnitChildren = CreateTreeItems(allInstances, level + 1, children.OrderByAlphaNumeric(x => x.DefinitionName, StringComparer.InvariantCultureIgnoreCase), childrenAccessibility, lastHierarchyLevelId, hasAccessProvider, predicate).ToArray();

                // Step 4: only include instances that are not filtered out
                var adminInstance = new CostAllocationInstanceTreeView
                {
                    Id = instance.Id,
                    DefinitionId = instance.DefinitionId,
                    DefinitionName = instance.DefinitionName,
                    AccessType = accessType,
                    CompleteState = GetCompleteState(instance, processedUnitChildren.Where(child => child.Level == level + 1).ToArray(), lastHierarchyLevelId),
                    Level = level,
                    Order = instance.Order,
                    HasItems = instance.HasItems,
                    HasUserGroups = instance.HasUserGroups,
                    HasUsers = instance.HasUsers,
                    AllowCustomValue = instance.AllowCustomValue
                };

                // In the flat subtree, direct children differ from deeper descendants only by
                // Level, which is why CompleteState filters on level + 1.
                return new[] { adminInstance }.Concat(processedUnitChildren);
            }) ?? Enumerable.Empty<CostAllocationInstanceTreeView>();
            // Filtering runs after a node's subtree was built, so excluded nodes still shaped
            // their parents' results at deeper levels.
            return accessibleUnits.Where(predicate);
        }

        private string GetSetId(string instanceId)
        {
            // A null or whitespace id gives null without querying; otherwise First throws when no
            // instance has that id.
            return string.IsNullOrWhiteSpace(instanceId)
                ? null
                : Repository.Get()
                            .Where(x => x.Id == instanceId)
                            .Select(x => x.Definition.Level.SetId)
                            .First();
        }

        /// <summary>
        /// Only direct children are passed in. For example, one Complete child and one Incomplete
        /// child give PartiallyIncomplete.
        /// </summary>
        private static CompleteState GetCompleteState(CostAllocationInstanceTreeView unit, CostAllocationInstanceTreeView[] children, string lastHierarchyLevelId)
        {
            // Entries on the last hierarchy level are Complete whatever their children are.
            if (unit.LevelId == lastHierarchyLevelId)
            {
                return CompleteState.Complete;
            }
            else
            {
                // An entry above the last level with no remaining children is Incomplete.
                if (!children.Any() && unit.LevelId != lastHierarchyLevelId)
                    return CompleteState.Incomplete;

                if (children.Any() && children.All(child => child.CompleteState == CompleteState.Complete))
                    return CompleteState.Complete;

                if (children.Any() && children.All(child => child.CompleteState == CompleteState.Incomplete))
                    return CompleteState.Incomplete;

                // A mix of states, e.g. one Complete and one Incomplete child, or any
                // PartiallyIncomplete child, gives PartiallyIncomplete.
                return CompleteState.PartiallyIncomplete;
            }
        }

        /// <summary>
        /// With accessible true, the provider's Inherited, Granted or Available values pass through
        /// unchanged; with accessible false, they become NotGranted. NotAvailable is kept either
        /// way, and any other value also gives NotGranted. For example, Granted under an
        /// inaccessible parent yields NotGranted.
        /// </summary>
        private static AccessType GetAccessType(CostAllocationInstanceTreeView unit, bool accessible, Func<CostAllocationInstanceTreeView, AccessType> hasAccessProvider)
        {
            var access = hasAccessProvider(unit);
            return access == AccessType.Inherited && accessible
                ? AccessType.Inherited
                : access == AccessType.Granted && accessible
                ? AccessType.Granted
                : access == AccessType.Available && accessible
                ? AccessType.Available
                : access == AccessType.NotAvailable
                ? AccessType.NotAvailable
                : AccessType.NotGranted;
        }
    }
}
