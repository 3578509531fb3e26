/*
 * Validates scrapping of durable items through two entry points. The first is adding a Scrap
 * entity, optionally tied to an item action list entry. The second is scrapping existing picks
 * from picking options. ValidateBeforeAdd runs the base daily-use operation checks first, then the
 * installation setting and item type checks, then the action list checks, and finally hands over
 * to the item action validator. ValidateBeforeScrap runs the private pick checks first and then
 * the reason code rules. Settings are read with Single, so exactly one settings record is
 * expected, and each failing check logs before it returns Critical.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Linq;

    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
    using Eldatix.TorvaNia.Stock.Lookups;

    using Operation = Eldatix.TorvaNia.Domain.Model.EventSource.Operation;

    public class ScrapValidationService : DailyUseOperationValidationService, IScrapValidationService
    {
        /// <summary>
        /// Only action lists of these two types may carry a scrap; any other list type is rejected.
        /// </summary>
        private static readonly ItemActionType[] AllowItemActionListTypes = { ItemActionType.ItemScrap, ItemActionType.ScrapAfterMiscPick };

        private readonly IItemActionListService _itemActionListService;

        // Changed to private on purpose: Now should only be used within same service, if additional external services
        // are using it then it could also be changed to protected.
        private readonly IItemActionValidationService _itemActionValidationService;

        private readonly IPickRepository _pickRepository;

        /// <summary>
        /// The base validator receives null as its last constructor argument.
        /// </summary>
        public ScrapValidationService(
            IDailyUseItemService itemService,
            IDailyUseStockLocationService stockLocationService,
            IReadOnlySettingsService settingsService,
            IItemActionListService itemActionListService,
            IItemActionValidationService itemActionValidationService,
            IPickRepository pickRepository,
            DailyUseEventSource log) : base(itemService, stockLocationService, settingsService, log, null)
        {
            _itemActionListService = itemActionListService;
            _itemActionValidationService = itemActionValidationService;
            _pickRepository = pickRepository;
        }

        /// <summary>
        /// Without an action, the action list and quantity checks are skipped.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(Scrap entity)
        {
            return ValidateBeforeAdd(entity, null);
        }

        public EntityValidationResult ValidateBeforeAdd(Scrap entity, ItemActionView action)
        {
            // The cast selects the base overload that takes a DailyUseOperationEntity, so the
            // generic operation checks run before the scrap-specific ones.
            EntityValidationResult result = base.ValidateBeforeAdd((DailyUseOperationEntity)entity, action);

            if (result.IsCritical)
            {
                return result;
            }

            // Scrap is allowed only when the installation permits durable items.
            if (!SettingsService.Get().Single().AreDurableItemsAllowed)
            {
                Log.Log.ScrapIsNotAllowedByCurrentInstallationType();

                return Critical("ScrapIsNotAllowedByCurrentInstallationType");
            }

            var item = ItemService.Get().SingleOrDefault(existingItem => existingItem.Id == entity.ItemId);

            if (item.Type != ItemType.Durable)
            {
                Log.CannotScrapNoDurableItem(entity, Operation.Add);

                return Critical("CannotScrapNoDurableItem");
            }

            if (action != null)
            {
                var itemActionList = _itemActionListService.GetView(action.ItemActionListId);

                if (itemActionList == null)
                {
                    Log.Log.MissingItemActionList(action.ItemActionListId);
                    return Critical("ItemActionListNotFound");
                }

                if (!AllowItemActionListTypes.Contains(itemActionList.Type))
                {
                    Log.InvalidListTypeToPerformScrap(entity, itemActionList);

                    return Critical("InvalidListTypeForScrap");
                }

                // Missing quantities count as zero. For example, 2 not received plus 3 received
                // gives 5, which exceeds 4 available and is rejected; a total of 4 passes.
                if ((action.NotReceivedQuantity.GetValueOrDefault() + action.ReceivedQuantity.GetValueOrDefault()) >
                    action.AvailableQuantity.GetValueOrDefault())
                {
                    Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(
                        action.NotReceivedQuantity.GetValueOrDefault() + action.ReceivedQuantity.GetValueOrDefault(),
                        action.AvailableQuantity.GetValueOrDefault());

                    return Critical("ScrappedAndReceivedQuantityIsGreaterThanAvailableItems");
                }

                // Once the action passes the scrap checks, its result comes entirely from the item
                // action validator's update check.
                return _itemActionValidationService.ValidateBeforeUpdate(action);
            }

            // When there is no action, a fresh result is returned in place of the base result.
            return new EntityValidationResult();
        }

        public EntityValidationResult ValidateBeforeScrap(ScrapPicksParameter parameter, string deviceId)
        {
            // The pick and item checks run before the reason checks, so a scrap with bad picks
            // fails without its reason being examined.
            EntityValidationResult validationResult = ValidateScrapFromPickingOptions(parameter, deviceId);

            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            var settings = SettingsService.Get().Single();
            var isReasonForScrapMandatory = settings.IsReasonCodeForScrapMandatory;
            var reasonCodeForScrap = settings.ReasonCodeForScrap;

            // When the setting makes a reason mandatory, only a null reason is caught here.
            if (isReasonForScrapMandatory && parameter.Reason == null)
            {
                Log.Log.CannotScrapItemFromPickingOptionsWithoutReason(parameter.ItemId);
                return Critical("CannotScrapItemWithoutReason");
            }

            // A reason is restricted to the configured list only when that list is non-empty. With
            // an empty or null list, any reason is accepted.
            if (parameter.Reason != null && reasonCodeForScrap != null && reasonCodeForScrap.Any() &&
                !reasonCodeForScrap.Contains(parameter.Reason))
            {
                Log.Log.ScrapReasonMustBeSelectedFromThePredefinedListOfReasons(parameter.ItemId);
                return Critical("ScrapReasonMustBeSelectedFromPredefinedValues");
            }

            return Ok();
        }

        /// <summary>
        /// Scrapping from picking options requires several things in this order: picking options
        /// enabled in settings, durable items allowed, an existing durable item, at least one pick
        /// id, and every requested pick found for this item on this device.
        /// </summary>
        private EntityValidationResult ValidateScrapFromPickingOptions(
            ScrapPicksParameter parameter,
            string deviceId)
        {
            var settings = SettingsService.Get().Single();

            if (!settings.CheckIfDurableItemIsAlreadyPicked)
            {
                Log.Log.CannotScrapItemWhenPickingOptionsAreDisabledInSystemSettings(parameter.ItemId);

                return Critical("CannotScrapWhenPickingOptionsAreDisabledInTheSettings");
            }

            if (!settings.AreDurableItemsAllowed)
            {
                Log.Log.ScrapIsNotAllowedByCurrentInstallationType();

                return Critical("ScrapIsNotAllowedByCurrentInstallationType");
            }

            var item = ItemService.Get().SingleOrDefault(existingItem => existingItem.Id == parameter.ItemId);

            if (item == null)
            {
                Log.Log.CannotFindItemForScrap(Operation.Add.ToString(), parameter.ItemId, parameter.Reason);

                return Critical("NonExistentItemInOperationAssignation");
            }

            if (item.Type != ItemType.Durable)
            {
                Log.Log.CannotScrapNoDurableItem(Operation.Add.ToString(), parameter.ItemId, parameter.Reason);

                return  Critical("CannotScrapNoDurableItem");
            }

            if (parameter.PickIds == null || !parameter.PickIds.Any())
            {
                Log.Log.ScrapFromPickingOptionsCannotBePerformedWithoutPicks(parameter.ItemId);

                return Critical("MissingPicksToScrap");
            }

            // Only picks whose id appears among the requested ids are loaded.
            var picks = _pickRepository.Get().Where(x => parameter.PickIds.Contains(x.Id)).ToArray();

            // A count mismatch means at least one requested pick was not found. Repeated ids also
            // fail this check: the ids {a, a} load one pick, which is compared with a count of 2.
            if (picks.Length != parameter.PickIds.Count)
            {
                Log.Log.ScrapFromPickingOptionsCannotFindRequiredPicks(parameter.ItemId);

                return Critical("PickToScrapCannotBeFound");
            }

            // Every pick must belong to the item being scrapped.
            if (picks.Any(x => x.ItemId != parameter.ItemId))
            {
                Log.Log.ScrapFromPickingOptionsRequiresPicksForDifferentItem(parameter.ItemId);

                return Critical("PickForDifferentItemCannotBeScrapped");
            }

            // Picks made on another device cannot be scrapped from this one.
            if (picks.Any(x => x.DeviceId != deviceId))
            {
                Log.Log.ScrapFromPickingOptionsRequiresPicksForDifferentDevice(parameter.ItemId);

                return Critical("CannotScrapPicksFromDifferentDevice");
            }

            return Ok();
        }
    }
}
