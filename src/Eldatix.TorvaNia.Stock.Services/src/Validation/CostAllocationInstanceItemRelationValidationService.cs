/*
 * Validates links between cost-allocation instances and items, both for single add and remove
 * requests and for a whole tree of client-supplied instances checked against one set. For a tree,
 * ValidateClientInstanceRestrictions first gathers every item id from all levels and looks them up
 * by external id. It then loads the customer's stored instances and walks the tree level by level,
 * collecting error messages rather than stopping at the first one. The lookups live in instance
 * fields, so PrepareItems and PrepareInstances must run before any per-instance check. _itemIDs
 * and _itemExternalIDs are reset on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CostAllocationInstanceItemRelationValidationService : CostAllocationInstanceRelationValidationService<CostAllocationInstanceItemRelation>, ICostAllocationInstanceItemRelationValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly ICostAllocationInstanceRepository _instanceRepository;
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// Ids already checked during the current tree validation, so an item that appears in
        /// several instances is looked up and reported at most once.
        /// </summary>
        private List<string> _itemIDs;
        /// <summary>
        /// External ids of the requested items that exist in the item repository; refilled by
        /// GetItems on each tree validation.
        /// </summary>
        private List<string> _itemExternalIDs;
        /// <summary>
        /// Stored customer instances, loaded through Prepare before the tree is checked and then
        /// queried by value, set, step type and parent value.
        /// </summary>
        private CustomerCAInstances _customerInstances;

        private class CustomerInstance
        {
            public string DefinitionValue { get; set; }
            public string SetId { get; set; }
            public string LevelTypeName { get; set; }
            public string ParentDefinitionValue { get; set; }
        }

        public CostAllocationInstanceItemRelationValidationService(ICostAllocationDefinitionItemRelationRepository repository, ICostAllocationInstanceRepository instanceRepository, IItemRepository itemRepository, IGeneralSettingsService generalSettingsService, StockEventSource log)
            : base(repository, instanceRepository, log)
        {
            _generalSettingsService = generalSettingsService;
            _instanceRepository = instanceRepository;
            _itemRepository = itemRepository;
            _itemIDs = new List<string>();
            _itemExternalIDs = new List<string>();
            _customerInstances = new CustomerCAInstances();
        }

        /// <summary>
        /// Looks up the stored relation with the same instance and item ids and passes its Id, or
        /// null when no such relation exists, to ValidateBeforeDelete.
        /// </summary>
        public override EntityValidationResult ValidateBeforeRemove(CostAllocationInstanceItemRelation entity)
        {
            var containsElement = Repository.Get().FirstOrDefault(x =>
                x.CostAllocationInstanceId == entity.CostAllocationInstanceId && x.ItemId == entity.ItemId)?.Id;
            return ValidateBeforeDelete(containsElement);
        }
        /// <summary>
        /// Checks run in order: item id present, picking restrictions enabled, relation not yet
        /// stored; only then does the base class check the instance id.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(CostAllocationInstanceItemRelation entity)
        {
            if (string.IsNullOrEmpty(entity?.ItemId))
            {
                StockLog.CostAllocationRelationIdMissing(Thread.CurrentPrincipal.GetCustomerId(),
                    Operation.Update.ToString(),
                    "item", entity?.Id);
                return Critical("CostAllocationRelationIdMissing");
            }

            var settings = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings;
            var allowPickingRestrictions = settings.AllowPickingRestrictions;
            // The setting is nullable; an unset value is treated the same as false and blocks
            // every add.
            if (allowPickingRestrictions == null || allowPickingRestrictions == false)
            {
                StockLog.ItemAssignToCostAllocationIsNotAllowedByCurrentInstallationType(entity?.ItemId,
                    entity?.CostAllocationInstanceId);
                return Critical("ItemAssignToCostAllocationIsNotAllowedByCurrentInstallationType");
            }

            // Rejects a second link between the same instance and item; entity is non-null here
            // because a null entity already failed the item id check.
            if (
                Repository.Get()
                    .Where(
                        x => entity.CostAllocationInstanceId == x.CostAllocationInstanceId && entity.ItemId == x.ItemId)
                    .Any())
            {
                StockLog.EntityAlreadyInTheRelation(Operation.Update.ToString(), entity.ItemId, entity.CostAllocationInstanceId);
                return Critical("EntityAlreadyAssignedToTheList");
            }

            return base.OnValidateBeforeAdd(entity);
        }

        /// <summary>
        /// Returns null rather than an empty sequence when the tree has no errors, so callers must
        /// test for null.
        /// </summary>
        public IEnumerable<string> ValidateClientInstanceRestrictions(IEnumerable<ClientCostAllocationInstance> clientInstances, string caSetId)
        {
            List<string> validationErrors = new List<string>();
            // Cleared so ids seen in an earlier call are checked again; this must happen before
            // the first ValidateItems.
            _itemIDs.Clear();
            PrepareItems(clientInstances);
            PrepareInstances();
            ValidateInstanceDuplicates(clientInstances, null, validationErrors);
            foreach (var clientInstance in clientInstances)
            {
                ValidateSingleInstanceRestrictions(clientInstance, null, caSetId, validationErrors);
                // Children are still visited even if this instance failed its own checks, so
                // errors from all levels are reported together.
                if (clientInstance.Instances != null && clientInstance.Instances.Count() > 0)
                {
                    ValidateClientChildInstances(clientInstance, caSetId, validationErrors);
                }
            }

            return (validationErrors.Count() > 0) ? validationErrors.ToArray() : null;
        }

        /// <summary>
        /// Recurses one level per call: duplicate values are checked among the siblings first, then
        /// each child is checked with this instance as its parent before descending into its own
        /// children.
        /// </summary>
        private void ValidateClientChildInstances(ClientCostAllocationInstance clientInstance, string caSetId, List<string> validationErrors)
        {
            ValidateInstanceDuplicates(clientInstance.Instances, clientInstance, validationErrors);
            foreach (var childInstance in clientInstance.Instances)
            {
                ValidateSingleInstanceRestrictions(childInstance, clientInstance, caSetId, validationErrors);
                if (childInstance.Instances != null && childInstance.Instances.Count() > 0)
                {
                    ValidateClientChildInstances(childInstance, caSetId, validationErrors);
                }
            }
        }

        /// <summary>
        /// A missing Value or StepType ends the check for this instance only, skipping its items
        /// and the existence lookup, because both are needed to describe and find it.
        /// </summary>
        private void ValidateSingleInstanceRestrictions(ClientCostAllocationInstance instance, ClientCostAllocationInstance parentInstance, string caSetId, List<string> validationErrors)
        {
            if (string.IsNullOrWhiteSpace(instance.Value))
            {
                validationErrors.Add($"Value is not set.");
                return;
            }

            if (string.IsNullOrWhiteSpace(instance.StepType))
            {
                validationErrors.Add($"StepType is not set for Value = '{instance.Value}'.");
                return;
            }

            ValidateItems(instance, validationErrors);

            // A root instance is matched with a null parent value; a child must exist under its
            // parent's value in the same set caSetId.
            if (!_customerInstances.Exists(instance.Value, caSetId, instance.StepType, parentInstance?.Value))
            {
                // The parent description reuses caSetId because every level of the tree is
                // validated against one set.
                var parentInstanceStr = (parentInstance != null) ? $"'{parentInstance.Value}' / '{caSetId}' / '{parentInstance.StepType}'" : "root";
                validationErrors.Add($"CAInstance '{instance.Value}' / '{caSetId}' / '{instance.StepType}' (with parent '{parentInstanceStr}') does not exist.");
            }
        }

        private void ValidateItems(ClientCostAllocationInstance instance, List<string> validationErrors)
        {
            if (instance.Items == null || instance.Items.Count() == 0)
            {
                return;
            }

            // Check for duplicate items.
            var duplicateItems = instance.Items.GroupBy(x => x.Id).Where(g => g.Count() > 1).Select(x => x.Key).ToArray();
            // Items in one instance are grouped by id; for example ids A, B, A yield one message
            // naming A.
            if (duplicateItems != null && duplicateItems.Count() > 0)
            {
                var duplicateIDs = string.Join(",", duplicateItems);
                validationErrors.Add($"Duplicated items '{duplicateIDs}' were found in instance '{instance.Value} / {instance.StepType}'.");
            }

            // Check for non exiting items.

            foreach (var itemRelation in instance.Items)
            {
                // Only the first sighting of an id in this call is checked against the repository.
                // For example, a missing id X listed in two instances produces one error, because
                // the first sighting adds X to _itemIDs.
                if (!_itemIDs.Contains(itemRelation.Id))
                {
                    if (!_itemExternalIDs.Contains(itemRelation.Id))
                    {
                        validationErrors.Add($"Item '{itemRelation.Id}' does not exists (instance '{instance.Value} / {instance.StepType}').");
                    }

                    _itemIDs.Add(itemRelation.Id);
                }
            }
        }

        /// <summary>
        /// Compares Value only among the given siblings, so the same value under different parents
        /// is allowed; each level with duplicates adds one message listing all repeated values.
        /// </summary>
        private void ValidateInstanceDuplicates(IEnumerable<ClientCostAllocationInstance> clientInstances, ClientCostAllocationInstance parentClientInstance, List<string> validationErrors)
        {
            var duplicateInstances = clientInstances.GroupBy(x => x.Value).Where(g => g.Count() > 1).Select(x => x.Key).ToList();
            if (duplicateInstances != null && duplicateInstances.Count() > 0)
            {
                var duplicateValues = string.Join(",", duplicateInstances);
                if (parentClientInstance == null)
                {
                    validationErrors.Add($"Duplicated instances were found for Values '{duplicateValues}' in the root level.");
                }
                else
                {
                    validationErrors.Add($"Duplicated instances were found for Values '{duplicateValues}' in the same level (parent instance: '{parentClientInstance.Value} / {parentClientInstance.StepType}').");
                }
            }
        }

        private void PrepareInstances()
        {
            _customerInstances.Prepare(_instanceRepository);
        }

        private void PrepareItems(IEnumerable<ClientCostAllocationInstance> instances)
        {
            // Root-level item ids are taken here and deeper levels are appended by
            // CollectInstanceItems, so repeated ids remain until GetItems removes them.
            List<string> itemIds = instances.Where(x => x.Items?.Any() == true).SelectMany(x => x.Items.Select(i => i.Id)).ToList();

            foreach (var instance in instances)
            {
                if (instance.Instances != null)
                {
                    CollectInstanceItems(instance.Instances, itemIds);
                }
            }

            GetItems(itemIds);
        }

        /// <summary>
        /// Fills _itemExternalIDs with those requested ids that match an item's ExternalId, so
        /// client item ids are compared with external ids, not internal ones.
        /// </summary>
        private void GetItems(List<string> itemIds)
        {
            _itemExternalIDs.Clear();
            // Queries in slices of at most 2000 ids to keep each Contains filter bounded; for
            // example 4500 unique ids take three queries of 2000, 2000 and 500.
            var maxIdsPerPass = 2000;
            var uniqueIds = itemIds.Distinct().ToList();
            for (var i = 0; i < uniqueIds.Count(); i += maxIdsPerPass)
            {
                var idsSlice = uniqueIds.Skip(i).Take(maxIdsPerPass);
                var itemIDs = _itemRepository.Get().Where(x => idsSlice.Contains(x.ExternalId)).Select(x => x.ExternalId).ToArray();
                _itemExternalIDs.AddRange(itemIDs);
            }
        }

        /// <summary>
        /// Appends ids depth first to the shared list rather than returning a new one.
        /// </summary>
        private void CollectInstanceItems(IEnumerable<ClientCostAllocationInstance> instances, List<string> items)
        {
            foreach (var instance in instances)
            {
                if (instance.Items?.Any() == true)
                {
                    items.AddRange(instance.Items.Select(x => x.Id));
                }

                if (instance.Instances?.Any() == true)
                {
                    CollectInstanceItems(instance.Instances, items);
                }
            }
        }

    }
}
