/*
 * Creates and collects instances of hierarchy cost allocation values within one set.
 * UpdateHierarchy walks a client tree one level at a time. For each level it loads the set's
 * matching definitions and stored instances into caches shared by all levels, and adds only the
 * instances not yet stored under the same parent. It then passes each pair's children, now tied to
 * their stored parent ids, to the next level. CollectInstancesToDelete walks a client tree the
 * same way against stored instances, recording each match with its depth and pulling in the stored
 * subtree below each client leaf, while the remaining helpers delete relation records tied to
 * instance ids or internal ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Администрирование отдельных иерархий допзначений
    /// </summary>
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Обновить структуру иерархии допзначения
        /// </summary>
        /// <param name="caSetId">Внешний параметр</param>
        /// <param name="clientPairs">Параметр</param>
        /// <returns>Возвращает Результат Обновить структуру иерархии допзначения</returns>
        public IEnumerable<string> UpdateHierarchy(string caSetId,
            IEnumerable<(ClientCostAllocationInstance clientCa, (string Id, int InternalId)? parentClientCa)>
                clientPairs)
        {
            // These caches live across all levels of the walk: definitions are keyed by step type
            // and value, instances by step type, value and parent Id, where a root's parent Id is
            // null. Add throws on a key already present, so each step type and value pair is
            // expected at one level of the walk only.
            var definitionsCache = new Dictionary<(string StepType, string Value), (string Id, int InternalId)>();
            var instancesCache =
                new Dictionary<(string StepType, string Value, string ParentId), (string Id, int InternalId)>();
            // Holds one message per created instance; instances that already existed are not
            // reported.
            var updated = new List<string>();

            // Handles one level and then calls itself for the next one. The recursion stops when a
            // level has no pairs, for example when every client instance at that level has null or
            // empty Instances.
            void UpdateHierarchyWithIds(
                IReadOnlyCollection<(ClientCostAllocationInstance clientCa, (string Id, int InternalId)? parentClientCa)>
                    instancePairs)
            {
                if (instancePairs == null || !instancePairs.Any()) return;

                // Values and step types are matched independently, so requesting (Region, North)
                // and (City, Oslo) also picks up a stored (City, North) definition of the set.
                var instanceStepTypes = new HashSet<string>(instancePairs.Select(x => x.clientCa.StepType));
                var instanceValues = new HashSet<string>(instancePairs.Select(x => x.clientCa.Value));
                // Only hierarchy levels of the given set are searched. A definition must match
                // both a requested value and a requested step type name.
                var definitions = _definitions.Get().Where(x => x.Level.Set.ExternalId == caSetId && x.Level.Type == Lookups.CostAllocationValueType.Hierarchy)
                    .Filter(
                        instanceValues,
                        x => instanceValues.Contains(x.Value) && instanceStepTypes.Contains(x.Level.LevelType.Name),
                        x => new { x.Id, x.InternalId, x.Value, StepType = x.Level.LevelType.Name },
                        x => instanceValues.Contains(x.Value) && instanceStepTypes.Contains(x.StepType))
                    .ToArray();

                foreach (var definition in definitions)
                {
                    definitionsCache.Add((definition.StepType, definition.Value),
                        (definition.Id, definition.InternalId));
                }

                // Stored instances are found through the definitions' internal ids, so only
                // instances of this set's hierarchy levels are read, under any parent.
                var definitionIds = new HashSet<int>(definitions.Select(x => x.InternalId));
                var instances = Repository.Get().Filter(
                    definitionIds,
                    x => definitionIds.Contains(x.InternalDefintionId),
                    x => new
                    {
                        x.Id, x.InternalId, x.ParentId, x.InternalDefintionId, x.Definition.Value, StepType = x.Definition.Level.LevelType.Name,
                    },
                    x => definitionIds.Contains(x.InternalDefintionId));

                foreach (var instance in instances)
                {
                    instancesCache.Add((instance.StepType, instance.Value, instance.ParentId),
                        (instance.Id, instance.InternalId));
                }

                // A pair is new when no stored instance has its step type, value and parent Id;
                // roots compare against a null parent. The definitionsCache indexer throws
                // KeyNotFoundException when no definition in the set matches, so every client
                // value must already be defined.
                var toCreate = instancePairs
                    .Where(x => !instancesCache.ContainsKey((x.clientCa.StepType, x.clientCa.Value, x.parentClientCa?.Id)))
                    .Select(x =>
                    {
                        // Each new instance gets a fresh GUID string as its Id. ToArray below runs
                        // this projection once, so the Ids written match the Ids cached and
                        // reported later.
                        var ca = new CostAllocationInstance
                        {
                            Id = Guid.NewGuid().ToString(),
                            DefinitionId = definitionsCache[(x.clientCa.StepType, x.clientCa.Value)].Id,
                            InternalDefintionId =
                                definitionsCache[(x.clientCa.StepType, x.clientCa.Value)].InternalId,
                            ParentId = x.parentClientCa?.Id,
                            InternalParentId = x.parentClientCa?.InternalId,
                        };

                        return (ca, x.clientCa.Value, x.clientCa.StepType);
                    }).ToArray();

                // Removes duplicates within the level: two client pairs with the same step type,
                // value and parent give two candidates in toCreate, but only the first is added
                // and reported.
                var createdLookup = new Dictionary<(string Name, string Value, string ParentId), CostAllocationInstance>();

                // Single requires every pair of a level to share one step type; a level mixing two
                // step types throws InvalidOperationException before anything is added.
                using (_unitOfWorkConfigurator.BeginUnitOfWork(
                    $"AdministrationCostAllocationInstanceService.UpdateHierarchy.{caSetId}.{instanceStepTypes.Single()}")) // Transaction for every level
                {
                    foreach (var (createdInstance, createdInstanceValue, createdInstanceStepType) in toCreate)
                    {
                        if (!createdLookup.ContainsKey((createdInstanceStepType, createdInstanceValue, createdInstance.ParentId)))
                        {
                            Repository.Add(createdInstance);
                            createdLookup.Add((createdInstanceStepType, createdInstanceValue, createdInstance.ParentId), createdInstance);
                            updated.Add($"ID={createdInstance.Id}, Definition={createdInstanceValue}, StepType={createdInstanceStepType}, SetID={caSetId}, Status=Created");
                        }
                    }
                }

                // Created instances join instancesCache so the next level can find its parents;
                // the cached InternalId is whatever the instance carries once the unit of work
                // block has ended.
                foreach (var newlyCached in createdLookup)
                {
                    instancesCache.Add(newlyCached.Key, (newlyCached.Value.Id, newlyCached.Value.InternalId));
                }

                // Each client child becomes a pair whose parent is the stored or newly created
                // instance of its client parent, looked up by the same key that toCreate checked;
                // a parent with null Instances contributes no children.
                var processedClientCaPairs = instancePairs
                    .SelectMany(x => (x.clientCa.Instances ?? System.Array.Empty<ClientCostAllocationInstance>()).Select(y =>
                        (clientCa: y,
                            parentClientCa: ((string Id, int InternalId)?)(
                                instancesCache[(x.clientCa.StepType, x.clientCa.Value, x.parentClientCa?.Id)]
                                    .Id,
                                instancesCache[(x.clientCa.StepType, x.clientCa.Value,
                                    x.parentClientCa?.Id)]
                                    .InternalId)))).ToArray();

                UpdateHierarchyWithIds(processedClientCaPairs);
            }

            // A null clientPairs stays null here, so the walk ends at once and an empty list is
            // returned.
            UpdateHierarchyWithIds(clientPairs?.ToArray());

            return updated;
        }

        /// <summary>
        /// UpdateHierarchy(instances, caSetId) hands its top-level pairs here; the levels are walked by
        /// UpdateHierarchy(caSetId, clientPairs), which keys its own caches by step type, value and parent.
        /// </summary>
        private void InnerUpdateHierarchy(
            IReadOnlyCollection<(ClientCostAllocationInstance clientCa, (string Id, int InternalId)? parentClientCa)> clientPairs,
            List<string> updated, string caSetId,
            Dictionary<(string caSetId, string stepType, string value), (string id, int internalId)> instancesCache,
            Dictionary<(string caSetId, string stepType), (string id, int internalId)> definitionsCache)
        {
            // Only the messages for newly created instances are appended to the caller's list.
            updated.AddRange(UpdateHierarchy(caSetId, clientPairs));
        }

        /// <summary>
        /// Collects the stored instances the client tree names, level by level under the instance matched one
        /// level above, with the depth of each; a matched client leaf brings its stored descendants along.
        /// </summary>
        private void CollectInstancesToDelete(
            IReadOnlyCollection<(ClientCostAllocationInstance Instance, int? InternalParentId)> instancePairs, int nestingLevel,
            Dictionary<int, (CostAllocationInstance, string, string, int)> instancesToDelete,
            Dictionary<int, int?> instancesChildernCount, string caSetId)
        {
            if (instancePairs == null || !instancePairs.Any())
                return;

            // Groups the requested values by the internal id of the stored parent they were
            // matched under, with root pairs falling under key 0. For example, pairs (North, 10)
            // and (South, 10) give 10 → {North, South}.
            var childrenCountMap = instancePairs.ToLookup(x => x.InternalParentId ?? 0, x => x.Instance.Value).ToDictionary(x => x.Key, x => new HashSet<string>(x));
            var queryValues = new HashSet<string>(instancePairs.Select(x => x.Instance.Value));
            var queryStepTypes = new HashSet<string>(instancePairs.Select(x => x.Instance.StepType));

            // Maps a client node, keyed by step type, value and stored parent internal id (null
            // for roots), to the internal id of the stored instance it matched.
            var clientToDbCache = new Dictionary<(string StepType, string Value, int? InternalParentId), int>();

            foreach (var relation in Repository.Get().Where(x => x.Definition.Level.Set.ExternalId == caSetId && x.Definition.Level.Type == Lookups.CostAllocationValueType.Hierarchy)
                .Filter(queryValues,
                    x => queryValues.Contains(x.Definition.Value) && queryStepTypes.Contains(x.Definition.Level.LevelType.Name),
                    x => new { Instance = x, ChildrenCount = x.Children.Count(), StepType = x.Definition.Level.LevelType.Name, x.Definition.Value },
                    x => queryValues.Contains(x.Value) && queryStepTypes.Contains(x.StepType)))
            {
                // Below the root, an instance counts only under a collected parent that the client lists it under.
                if (relation.Instance.InternalParentId != null)
                {
                    if (!instancesToDelete.ContainsKey(relation.Instance.InternalParentId.Value))
                        continue;

                    // Only the value is checked under that parent; the step type is checked by the
                    // query alone.
                    if (!childrenCountMap.TryGetValue(relation.Instance.InternalParentId.Value, out var valuesMap) || !valuesMap.Contains(relation.Value))
                        continue;
                }

                // Matched client nodes keep their stored child count. Add throws if the same
                // stored instance is collected twice.
                instancesToDelete.Add(relation.Instance.InternalId, (relation.Instance, relation.StepType, relation.Value, nestingLevel));
                instancesChildernCount.Add(relation.Instance.InternalId, relation.ChildrenCount);
                clientToDbCache.Add((relation.StepType, relation.Value, relation.Instance.InternalParentId), relation.Instance.InternalId);
            }

            // Every client leaf must be stored, or the indexer throws.
            var instanceIds = new HashSet<int>(instancePairs.Where(x => x.Instance.Instances == null || !x.Instance.Instances.Any()).Select(x => clientToDbCache[(x.Instance.StepType, x.Instance.Value, x.InternalParentId)]));
            // This is a breadth-first walk below the matched leaves, where each round reads the
            // children of the previous round's ids. At nestingLevel 0, a leaf matched as 10 brings
            // child 11 at level 1 and grandchild 12 at level 2. The loop ends when a round finds
            // no children.
            var depth = 1;

            while (instanceIds.Any())
            {
                var children = Repository.Get().Where(x => x.InternalParentId != null)
                    .Filter(instanceIds,
                        x => instanceIds.Contains(x.InternalParentId.Value),
                        x => new { Instance = x, x.Definition.Value, StepType = x.Definition.Level.LevelType.Name },
                        x => instanceIds.Contains(x.Instance.InternalParentId.Value))
                    .ToArray();

                foreach (var child in children)
                {
                    instancesToDelete.Add(child.Instance.InternalId, (child.Instance, child.StepType, child.Value, nestingLevel + depth));
                    // Descendants pulled in below a leaf record null instead of a child count,
                    // which marks them as not named by the client.
                    instancesChildernCount.Add(child.Instance.InternalId, null);
                }

                instanceIds = new HashSet<int>(children.Select(x => x.Instance.InternalId));
                depth++;
            }

            // The next level pairs each client child with the internal id its client parent
            // matched. The lookup runs only for parents that have children, and throws if such a
            // parent was not matched.
            CollectInstancesToDelete(instancePairs
                .SelectMany(x => (x.Instance.Instances ?? Array.Empty<ClientCostAllocationInstance>())
                    .Select(y => (y, (int?)clientToDbCache[(x.Instance.StepType, x.Instance.Value, x.InternalParentId)])))
                .ToArray(), nestingLevel + 1, instancesToDelete, instancesChildernCount, caSetId);
        }

        /// <summary>
        /// Deletes the relations of the given instances, by Id.
        /// </summary>
        private static void DeleteItemRelationsFromInstances<T>(IEntityService<T> service, HashSet<string> ids)
            where T : CostAllocationInstanceRelation
        {
            // ToArray reads every matching relation before the first Delete call.
            var records = service.Get().Filter(ids, x => ids.Contains(x.CostAllocationInstanceId), x => x, x => ids.Contains(x.CostAllocationInstanceId)).ToArray();
            foreach (var record in records)
            {
                service.Delete(record);
            }
        }

        /// <summary>
        /// Deletes the relations of the given instances, by InternalId.
        /// </summary>
        private static void DeleteItemRelationsFromInstances<T>(IEntityService<T> service, HashSet<int> internalIds)
            where T : CostAllocationInstanceRelation
        {
            // Works as the Id overload does, but matches on CostAllocationInstanceInternalId.
            var records = service.Get().Filter(internalIds, x => internalIds.Contains(x.CostAllocationInstanceInternalId), x => x, x => internalIds.Contains(x.CostAllocationInstanceInternalId)).ToArray();
            foreach (var record in records)
            {
                service.Delete(record);
            }
        }

        private void CleanupClientCaRelations(string caSetId, HashSet<int> internalIds)
        {
            // Deletes every relation in the given service whose instance internal id is in
            // internalIds, reading all matches into an array before deleting any.
            void Cleanup<T>(ICostAllocationInstanceRelationService<T> service)
                where T : CostAllocationInstanceRelation
            {
                var items = service.Get().Filter(
                    internalIds,
                    x => internalIds.Contains(x.CostAllocationInstanceInternalId),
                    x => x,
                    x => internalIds.Contains(x.CostAllocationInstanceInternalId)).ToArray();

                foreach (var item in items)
                {
                    service.Delete(item);
                }
            }
        }
    }
}
