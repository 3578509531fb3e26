/*
 * Validates cost-allocation instances before bulk copy or create operations, and validates a
 * client-supplied instance tree against a cost-allocation set's hierarchy levels. The two bulk
 * checks share one routine, which differs only in the lookup delegate it is given. The tree check
 * loads the set's hierarchy level names ordered by Order, then walks the tree depth-first. It
 * collects messages in a shared context rather than stopping at the first error. At each tree
 * level, siblings are checked for duplicate Values. Each node is checked for existence in delete
 * mode, for required fields, for its position relative to its parent, and for a matching
 * definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationCostAllocationInstanceValidationService : CostAllocationInstanceValidationService,
        IAdministrationCostAllocationInstanceValidationService
    {
        /// <summary>
        /// Kept in addition to the base class copy because ValidateClientInstances queries levels
        /// directly.
        /// </summary>
        private readonly ICostAllocationLevelRepository _levelRepository;

        public AdministrationCostAllocationInstanceValidationService(ICostAllocationInstanceRepository repository,
            ICostAllocationDefinitionRepository definitionRepository, ICostAllocationLevelRepository levelRepository, StockEventSource log) : base(repository, definitionRepository, levelRepository, log)
        {
            _levelRepository = levelRepository;
        }

        public EntityValidationResult ValidateBeforeCopy(string parentId, string[] instanceIds)
        {
            // For a copy, each ID must name an existing instance, and the parent is also resolved
            // as an instance.
            return ValidateBeforeManyOperation(parentId, instanceIds, id => Repository.Get(id));
        }

        public EntityValidationResult ValidateBeforeCreateMany(string parentId, string[] definitionIds)
        {
            // For a create, each ID must name an existing definition, while the parent is still
            // checked against the instance repository.
            return ValidateBeforeManyOperation(parentId, definitionIds, id => _definitionRepository.Get(id));
        }

        /// <summary>
        /// Order matters. An existing parent is checked first (a null parent means root), then null
        /// IDs, then each ID exists (through getEntity: instances for a copy, definitions for a
        /// create). Only the first missing ID is reported.
        /// </summary>
        private EntityValidationResult ValidateBeforeManyOperation(string parentId, string[] entityIds, Func<string, object> getEntity)
        {
            // A missing parent is logged with Operation.Create, whereas the later branches log
            // Operation.CreateMany.
            if (parentId != null && Repository.Get(parentId) == null)
            {
                Log.CannotModifyNonExistentEntity(parentId, Operation.Create);
                return Critical(nameof(StockValidationMessage.NotFound));
            }

            if (entityIds == null || entityIds.Any(x => x == null))
            {
                Log.CannotProcessNullEntity(Operation.CreateMany);
                return Critical(nameof(StockValidationMessage.NullEntity));
            }

            // IDs are looked up one at a time, and the scan stops at the first missing one.
            var invalidEntityId = entityIds.FirstOrDefault(id => getEntity(id) == null);
            if (invalidEntityId != null)
            {
                Log.CannotModifyNonExistentEntity(invalidEntityId, Operation.CreateMany);
                return Critical(nameof(StockValidationMessage.NotFound));
            }

            return Ok();
        }

        public IEnumerable<string> ValidateClientInstances(IEnumerable<ClientCostAllocationInstance> clientInstances,
            string caSetId, bool isCheckForDelete)
        {
            // The level names are loaded before the empty-input check, so this query runs even
            // when the method then returns null.
            var orderedStepNames = _levelRepository.Get().Where(x => x.Type == CostAllocationValueType.Hierarchy && x.Set.ExternalId == caSetId)
                .OrderBy(x => x.Order).Select(x => x.LevelType.Name).ToList();

            // Null or empty input returns null, the same value as a fully valid tree, so callers
            // cannot tell the two apart.
            if (clientInstances == null || clientInstances.Count() == 0)
                return null;

            var context = new ClientValidationContext
            {
                ValidationErrors = new List<string>(),
                OrderedStepNames = orderedStepNames,
                CASetId = caSetId
            };

            // With no hierarchy levels, only this single error is returned. This guard is also
            // what makes OrderedStepNames[0] safe in ValidateClientInstance.
            if (context.OrderedStepNames == null || context.OrderedStepNames.Count() == 0)
            {
                context.ValidationErrors.Add("CostAllocation structure with hierarchy steps is not defined.");
                return context.ValidationErrors.ToArray();
            }

            // Duplicates among root nodes are checked once for the whole root list; each child
            // list is checked in ValidateClientChildInstances.
            ValidateInstanceDuplicates(clientInstances, null, context.ValidationErrors);

            foreach (var instance in clientInstances)
            {
                ValidateClientInstance(instance, null, context, isCheckForDelete);

                if (instance.Instances != null && instance.Instances.Count() > 0)
                {
                    // Recursion is depth-first, so errors appear in traversal order, with a node's
                    // subtree listed before its next sibling.
                    ValidateClientChildInstances(instance, context, isCheckForDelete);
                }
            }

            // A null return means no errors were found.
            if (context.ValidationErrors.Count() <= 0) return null;
            return context.ValidationErrors.ToArray();
        }

        private void ValidateClientChildInstances(ClientCostAllocationInstance clientInstance,
            ClientValidationContext context, bool isCheckForDelete)
        {
            // Sibling duplicates are reported once per child list, with the parent named in the
            // message.
            ValidateInstanceDuplicates(clientInstance.Instances, clientInstance, context.ValidationErrors);

            foreach (var child in clientInstance.Instances)
            {
                ValidateClientInstance(child, clientInstance, context, isCheckForDelete);

                if (child.Instances != null && child.Instances.Count() > 0)
                {
                    ValidateClientChildInstances(child, context, isCheckForDelete);
                }
            }
        }

        private void ValidateClientInstance(ClientCostAllocationInstance clientInstance,
            ClientCostAllocationInstance parentClientInstance, ClientValidationContext context, bool isCheckForDelete)
        {
            // The delete-mode existence check runs before the Value and StepType checks. A node
            // with a blank Value can therefore produce both a "does not exist" error and a "Value
            // is not set" error.
            if (isCheckForDelete)
            {
                CostAllocationInstance instance = null;
                if (parentClientInstance != null)
                {
                    // A child matches only when its own value, step and set match and its parent's
                    // value and step also match in the same set. The same value under different
                    // parents is therefore a different instance.
                    instance = Repository.Get()
                        .Where(x => x.Definition.Value == clientInstance.Value &&
                        x.Definition.Level.LevelType.Name == clientInstance.StepType &&
                        x.Definition.Level.Set.ExternalId == context.CASetId &&
                        x.Parent != null &&
                        x.Parent.Definition.Value == parentClientInstance.Value &&
                        x.Parent.Definition.Level.LevelType.Name == parentClientInstance.StepType &&
                        x.Parent.Definition.Level.Set.ExternalId == context.CASetId)
                        .FirstOrDefault();
                }
                else
                {
                    // A root node must match an instance that has no parent.
                    instance = Repository.Get()
                        .Where(x => x.Definition.Value == clientInstance.Value &&
                        x.Definition.Level.LevelType.Name == clientInstance.StepType &&
                        x.Definition.Level.Set.ExternalId == context.CASetId &&
                        x.Parent == null)
                        .FirstOrDefault();
                }
                if (instance == null)
                {
                    string parentErrorMessage = parentClientInstance == null ? string.Empty : " and parent '" + parentClientInstance.Value + " / " + context.CASetId + " / " + parentClientInstance.StepType + "'";
                    context.ValidationErrors.Add("CA instance does not exist for '" + clientInstance.Value + " / " + context.CASetId + " / " + clientInstance.StepType + "'" + parentErrorMessage + ".");
                }
            }

            // Returning here skips only this node's remaining checks; the caller still validates
            // its children.
            if (string.IsNullOrWhiteSpace(clientInstance.Value))
            {
                context.ValidationErrors.Add("Value is not set.");
                return;
            }

            if (string.IsNullOrWhiteSpace(clientInstance.StepType))
            {
                context.ValidationErrors.Add("StepType is not set for Value = '" + clientInstance.Value + "'.");
                return;
            }

            // Example with levels [Region, Site, Room]: a root must be Region. A Site child is
            // valid only under a Region parent, since its index 1 equals the parent's index 0 plus
            // 1. A step name missing from the list has index -1 and always fails the parent
            // comparison.
            if (parentClientInstance == null && context.OrderedStepNames[0] != clientInstance.StepType)
            {
                context.ValidationErrors.Add("Incorrect instance hierarchy position for '" + clientInstance.Value + " / " + context.CASetId + " / " + clientInstance.StepType + "'.");
            }
            else if (parentClientInstance != null)
            {
                var stepIndex = context.OrderedStepNames.IndexOf(clientInstance.StepType);
                var parentStepIndex = context.OrderedStepNames.IndexOf(parentClientInstance.StepType);

                // The stepIndex == 0 test rejects a first-level step under a parent whose step is
                // unknown (index -1). Without it, 0 would equal -1 + 1 and the child would pass.
                if (stepIndex == 0 || stepIndex != parentStepIndex + 1)
                {
                    context.ValidationErrors.Add("Incorrect instance hierarchy position for '" + clientInstance.Value + " / " + context.CASetId + " / " + clientInstance.StepType + "' and parent '" + parentClientInstance.Value + " / " + context.CASetId + " / " + parentClientInstance.StepType + "'.");
                }
            }

            // Runs even when the position check failed, so one node can add both a position error
            // and a missing-definition error.
            var definition = _definitionRepository.Get().Where(
                x => x.Value == clientInstance.Value &&
                     x.Level.Set.ExternalId == context.CASetId &&
                     x.Level.LevelType.Name == clientInstance.StepType &&
                     x.Level.Type == CostAllocationValueType.Hierarchy).FirstOrDefault();

            if (definition == null)
            {
                context.ValidationErrors.Add("CADefinition with Value = '" + clientInstance.Value + "' and StepType = '" + context.CASetId + " / " + clientInstance.StepType + "' does not exist.");
            }
        }

        private void ValidateInstanceDuplicates(IEnumerable<ClientCostAllocationInstance> clientInstances,
            ClientCostAllocationInstance parentClientInstance, List<string> validationErrors)
        {
            // Grouping uses exact, case-sensitive Value equality and ignores StepType, so equal
            // values at different steps in one list count as duplicates.
            var duplicatedDefinitions = clientInstances.GroupBy(x => x.Value).
                Where(g => g.Count() > 1).Select(x => x.Key).ToList();

            if (duplicatedDefinitions != null && duplicatedDefinitions.Count() > 0)
            {
                var ids = string.Join(",", duplicatedDefinitions);

                if (parentClientInstance == null)
                {
                    validationErrors.Add("Duplicated instances were found for Values '" +
                                         ids + "' in the root level.");
                }
                else
                {
                    validationErrors.Add("Duplicated instances were found for Values '" +
                                         ids + "' in the same level (parent instance: '" + parentClientInstance.Value + " / " + parentClientInstance.StepType + "').");
                }
            }
        }

        /// <summary>
        /// One instance is shared across the whole recursion, so every node appends to the same
        /// error list and reads the same ordered step names.
        /// </summary>
        private class ClientValidationContext
        {
            public List<string> ValidationErrors { get; set; }
            public List<string> OrderedStepNames { get; set; }
            public string CASetId { get; set; }
        }
    }
}
