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
            var definitionsCache = new Dictionary<(string StepType, string Value), (string Id, int InternalId)>();
            var instancesCache =
                new Dictionary<(string StepType, string Value, string ParentId), (string Id, int InternalId)>();
            var updated = new List<string>();

            void UpdateHierarchyWithIds(
                IReadOnlyCollection<(ClientCostAllocationInstance clientCa, (string Id, int InternalId)? parentClientCa)>
                    instancePairs)
            {
                // Recursion ends at the first level that has no child nodes.
                if (instancePairs == null || !instancePairs.Any()) return;

                var instanceStepTypes = new HashSet<string>(instancePairs.Select(x => x.clientCa.StepType));
                var instanceValues = new HashSet<string>(instancePairs.Select(x => x.clientCa.Value));
                // Only value-kind levels of the given set are searched. A definition must match
                // both a requested value and a requested step type name.
                var definitions = _definitions.Get().Where(x => x.Level.Set.ExternalId == caSetId && x.Level.Type == CostAllocationLevelKind.Value)
                    .Filter(
                        instanceValues,
                        x => instanceValues.Contains(x.Value) && instanceStepTypes.Contains(x.Level.LevelType.Name),
                        x => new { x.Id, x.InternalId, x.Value, StepType = x.Level.LevelType.Name },
                        x => instanceValues.Contains(x.Value) && instanceStepTypes.Contains(x.StepType))
                    .ToArray();

                foreach (var definition in definitions)
                {
                    // The caches live across all levels, and Dictionary.Add throws if a key that
                    // was cached at an earlier level is loaded again.
                    definitionsCache.Add((definition.StepType, definition.Value),
                        (definition.Id, definition.InternalId));
                }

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

                var toCreate = instancePairs
                    .Where(x => !instancesCache.ContainsKey((x.clientCa.StepType, x.clientCa.Value, x.parentClientCa?.Id)))
                    .Select(x =>
                    {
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

                var createdLookup = new Dictionary<(string Name, string Value, string ParentId), CostAllocationInstance>();

                using (_unitOfWorkConfigurator.BeginUnitOfWork(
                    $"AdministrationCostAllocationInstanceService.UpdateHierarchy.{caSetId}.{instanceStepTypes.Single()}")) // Transaction for every level
                {
                    foreach (var (createdInstance, createdInstanceValue, createdInstanceStepType) in toCreate)
                    {
                        // toCreate can contain the same step type, value and parent more than
                        // once. Only the first is added and reported, and later children attach to
                        // it. For example, two client nodes "A" under one parent give one instance
                        // and one report line.
                        if (!createdLookup.ContainsKey((createdInstanceStepType, createdInstanceValue, createdInstance.ParentId)))
                        {
                            Repository.Add(createdInstance);
                            createdLookup.Add((createdInstanceStepType, createdInstanceValue, createdInstance.ParentId), createdInstance);
                            updated.Add($"ID={createdInstance.Id}, Definition={createdInstanceValue}, StepType={createdInstanceStepType}, SetID={caSetId}, Status=Created");
                        }
                    }
                }

                foreach (var newlyCached in createdLookup)
                {
                    // Created instances join the cache only after the unit of work is closed, so
                    // the next level reads their Id and InternalId from that point.
                    instancesCache.Add(newlyCached.Key, (newlyCached.Value.Id, newlyCached.Value.InternalId));
                }

                // Every child's parent is looked up in instancesCache, which at this point holds
                // both the instances that already existed and those just created, so each pair at
                // this level must resolve.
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

            // A null clientPairs creates nothing and returns an empty list.
            UpdateHierarchyWithIds(clientPairs?.ToArray());

            return updated;
        }

        private void CleanupClientCaRelations(string caSetId, HashSet<int> internalIds)
        {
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
