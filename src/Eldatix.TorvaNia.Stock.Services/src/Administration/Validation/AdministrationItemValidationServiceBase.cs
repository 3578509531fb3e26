/*
 * Adds administration-specific item checks on top of the inherited item validation, for deletes
 * and for adds or updates. Before a delete, it loads the device assignments of the items and asks
 * the device assignment validation service whether those assignments may be deleted. An item is
 * blocked if any of its assignments gives a critical result. Before an add or update, when the
 * customer setting for durable items is not true, only released, consumable, unquoted items with
 * no custom field values pass. Single-item paths return a critical result at once and otherwise
 * defer to the base class. Batch paths pass their results to AggregateCritical together with the
 * matching base method.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationItemValidationServiceBase : Services.Validation.ItemValidationService
    {
        /// <summary>
        /// Used only in delete validation, to find the device assignments that belong to the items
        /// being deleted.
        /// </summary>
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        /// <summary>
        /// Judges whether each found device assignment may be deleted; its critical results become
        /// the owning item's result.
        /// </summary>
        private readonly IItemDeviceAssignmentValidationService _itemDeviceAssignmentValidationService;

        public AdministrationItemValidationServiceBase(
            IItemRepository repository, 
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository, 
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
        ITransferListItemRepository transferListItemRepository, 
            IServiceListItemRepository serviceListItemRepository, 
            ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository, 
            IItemDeviceAssignmentValidationService itemDeviceAssignmentValidationService, 
            IGeneralSettingsService generalSettingsService, 
            ISettingValueService settings,
            IPurchaseClientFactory purchaseClientFactory,
            IMasterDataClientFactory masterDataClientFactory, 
            IItemNotificationValidationService notificationValidation,            
            StockEventSource log)
            : base(repository, itemLocationAssignmentRepository, assemblyItemRelationRepository, 
            	  transferListItemRepository, serviceListItemRepository, customFieldRepository, 
                  customFieldListItemRepository, settings, purchaseClientFactory, masterDataClientFactory,
                  notificationValidation, generalSettingsService, log)
        {
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _itemDeviceAssignmentValidationService = itemDeviceAssignmentValidationService;
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // Runs the batch check with a single item. The one-element array yields a one-entry
            // dictionary, so Single().Value picks that item's result.
            var entity = Repository.Get(id);
            var result = ValidateManyBeforeDelete(new [] { entity })
                .Single()
                .Value;

            // A critical result stops here and the base checks never run. Otherwise the result is
            // Ok and the base class gives the final answer.
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<Item, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<Item> entities)
        {
            return ValidateManyBeforeDelete(entities)
                .AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        private IDictionary<Item, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<Item> entities)
        {
            // Null or empty input yields an empty dictionary, so no repository or service call is
            // made.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<Item, EntityValidationResult>();
            }

            // The set removes duplicate ids and makes the membership tests in the filter below
            // fast.
            var itemIds = new HashSet<string>(entities.Select(x => x.Id));

            var deviceAssignments = _itemDeviceAssignmentRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => x, x => itemIds.Contains(x.ItemId))
                .ToArray();

            var deviceAssignmentValidationResults =
                _itemDeviceAssignmentValidationService.ValidateBeforeDeleteMany(deviceAssignments);
            // Groups each assignment's validation result under its item id. For an id with no
            // assignments the lookup returns an empty sequence, so FirstOrDefault gives null and
            // the item falls back to Ok().
            var deviceAssignmentCache = deviceAssignments.ToLookup(x => x.ItemId, x => deviceAssignmentValidationResults[x]);

            // Each item gets its first critical assignment result. For example, item A has two
            // assignments, one critical, so A gets that result; item B has no assignments, so B
            // gets Ok().
            return entities.ToDictionary(x => x, entity =>
                deviceAssignmentCache[entity.Id]?.FirstOrDefault(x => x.IsCritical) 
                ?? Ok());
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Item entity, Operation operation)
        {
            // Mirrors the delete path: check one item through the batch method, and return early
            // on a critical result.
            var result = ValidateMany(new[] { entity }, operation)
                .Single()
                .Value;

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<Item, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<Item> entities, Operation operation)
        {
            return ValidateMany(entities, operation)
                .AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<Item, EntityValidationResult> ValidateMany(IReadOnlyCollection<Item> entities, Operation operation)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<Item, EntityValidationResult>();
            }

            // Read once for the whole batch. Because the test is != true, a null setting is
            // treated the same as false.
            var allowDurableItems = GeneralSettingGroup.CustomerSettings.AllowDurableItems;

            return entities.ToDictionary(x => x, entity =>
            {
                if (allowDurableItems != true)
                {
                    // The checks run in a fixed order and the first failure is returned. An item
                    // that is neither released nor consumable reports only the release message.
                    if (entity.Status != ItemStatus.Released)
                    {
                        StockLog.UnsupportedPropertyValueForCurrentInstallationType(operation, entity.Status, nameof(entity.Status), entity);
                        return Critical("OnlyReleasedItemsAreSupportedByCurrentInstallationType");
                    }

                    if (entity.Type != ItemType.Consumable)
                    {
                        StockLog.UnsupportedPropertyValueForCurrentInstallationType(operation, entity.Type, nameof(entity.Type), entity);
                        return Critical("OnlyConsumableItemsAreSupportedByCurrentInstallationType");
                    }

                    if (entity.IsQuoted)
                    {
                        StockLog.UnsupportedPropertyValueForCurrentInstallationType(operation, entity.IsQuoted, nameof(entity.IsQuoted), entity);
                        return Critical("QuotedItemsAreNotSupportedByCurrentInstallationType");
                    }

                    if (!string.IsNullOrEmpty(entity.CustomField1) || 
                        !string.IsNullOrEmpty(entity.CustomField2) || 
                        !string.IsNullOrEmpty(entity.CustomField3))
                    {
                        // The logged value is the first non-null custom field, but the logged
                        // property name is always that of CustomField1.
                        StockLog.UnsupportedPropertyValueForCurrentInstallationType(operation,
                            entity.CustomField1 ?? entity.CustomField2 ?? entity.CustomField3, nameof(entity.CustomField1), entity);
                        return Critical("ItemCustomFieldsAreNotSupportedByCurrentInstallationType");
                    }
                }
                // Reached when durable items are allowed, or when every restricted property
                // passed.
                return Ok();
            });
        }
    }
}
