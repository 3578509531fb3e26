/*
 * Adds administration-side checks in front of the inherited item-location-assignment validation.
 * Adding and updating checks the assignment rule against a customer setting. Deleting rejects
 * assignments whose id the inventory service reports. The single-entity overrides wrap the entity
 * in a one-element batch and reuse the batch helpers, so both paths apply the same rule. A
 * critical custom result is returned before the base checks run, and batch results are combined
 * with the base through AggregateCritical. Undelete is exposed through the interface but fully
 * handled by the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationItemLocationAssignmentValidationService : ItemLocationAssignmentValidationService, IAdministrationItemLocationAssignmentUndeleteValidationService
    {
        /// <summary>
        /// Read on every add or update batch rather than cached, so a change to the setting applies
        /// to the next validation call.
        /// </summary>
        private readonly IGeneralSettingsService _generalSettingsService;
        /// <summary>
        /// Used only by the delete checks, to find which assignments are referenced by inventories.
        /// </summary>
        private readonly IInventoryService _inventoryService;

        public AdministrationItemLocationAssignmentValidationService(
            IItemLocationAssignmentRepository repository,
            IItemRepository itemRepository,
            IInventoryService inventoryService,
            IStockLocationRepository stockLocationRepository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IGeneralSettingsService generalSettingsService,
            StockEventSource log)
            : base(
                repository,
                itemRepository,
                stockLocationRepository,
                serializedItemInstanceRepository,
                itemDeviceAssignmentRepository,
                log)
        {
            _generalSettingsService = generalSettingsService;
            _inventoryService = inventoryService;
        }
        
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemLocationAssignment entity, Operation operation)
        {
            // The one-element array gives a one-entry dictionary, so Single() yields exactly this
            // entity's result.
            var customValidation = ValidateMany(new[] { entity }, operation).Single().Value;
            // A critical custom result short-circuits, so the base checks never run for an
            // assignment that already breaks the rule.
            if (customValidation.IsCritical)
            {
                return customValidation;
            }
            
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<ItemLocationAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities, Operation operation)
        {
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateMany(IReadOnlyCollection<ItemLocationAssignment> entities, Operation operation)
        {
            // An empty result for null or empty input lets both callers continue without a null
            // check.
            if (entities == null || entities.Any() != true)
            {
                return new Dictionary<ItemLocationAssignment, EntityValidationResult>();
            }

            // Fetched once per batch and shared by every entity in it. Because the test below is
            // "!= true", a null setting behaves like false.
            var allowDurableItems = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.AllowDurableItems;
            // ToDictionary throws if the same assignment appears twice in the batch, since the
            // entity itself is the key.
            return entities
                .ToDictionary(
                    x => x,
                    entity =>
                    {
                        // Example: with AllowDurableItems false or null, an assignment whose Rule
                        // is anything other than KeepNotUsed is critical. With AllowDurableItems
                        // true, every rule passes this check.
                        if (allowDurableItems != true && entity.Rule != LocationAssignmentRule.KeepNotUsed)
                        {
                            StockLog.ConsumableItemCanBeAssignedOnlyAsNotUsed(operation.ToString(), entity.ItemId);
                            return Critical("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule");
                        }
                        
                        return Ok();
                    });
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // The delete hook receives only an id, so the entity is loaded first to reuse the
            // batch check.
            var entity = Repository.Get(id);

            var customValidation = ValidateManyBeforeDelete(new[] { entity }).Single().Value;
            if (customValidation.IsCritical)
            {
                return customValidation;
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<ItemLocationAssignment, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        private IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            if (entities == null || entities.Any() != true)
            {
                return new Dictionary<ItemLocationAssignment, EntityValidationResult>();
            }

            // The set makes the lookups inside the filter and the per-entity test constant-time.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Produces the set of assignment ids that any inventory from the inventory service
            // points to, restricted to the ids being deleted. One query covers the whole batch.
            var inventories = new HashSet<string>(_inventoryService.Get()
                .Filter(
                    ids,
                    inventory => ids.Contains(inventory.ItemLocationAssignmentId),
                    inventory => inventory.ItemLocationAssignmentId,
                    ids.Contains));

            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // Any assignment whose id is in that set is rejected, and the others pass this
                    // check unchanged.
                    if (inventories.Contains(entity.Id))
                    {
                        StockLog.CannotRemoveItemLocationAssignmentWhenInInventory(entity);
                        return Critical("ItemLocationAssignmentCannotBeDeletedWhenInventoryIsInProgress");
                    }

                    return Ok();
                });
        }

        /// <summary>
        /// Public entry for undeleting assignments together with their stock locations. It adds no
        /// administration-specific rule of its own.
        /// </summary>
        public IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateBeforeUndelete(IReadOnlyCollection<StockLocation> stockLocations, IReadOnlyCollection<ItemLocationAssignment> locationAssignments)
        {
            return ValidateBeforeUndeleteMany(stockLocations, locationAssignments);
        }
    }
}
