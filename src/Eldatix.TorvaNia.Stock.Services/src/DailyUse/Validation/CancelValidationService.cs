/*
 * Validates a cancel operation on daily-use stock. The base operation checks run first, then the
 * item action and its action list must exist, and the list must be of the Return or RequestCancel
 * type. Requested quantities are then compared with available ones, and the result of the item
 * action validator's update check is returned. Processing stops at the first critical result. For
 * RequestCancel lists, quantities are totalled across all actions for the same item in the list,
 * while Return lists check only the given action.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class CancelValidationService : DailyUseOperationValidationService, ICancelValidationService
    {
        /// <summary>
        /// These are the only action list types on which a cancel is accepted.
        /// </summary>
        private static readonly ItemActionType[] AllowItemActionListTypes = { ItemActionType.Return, ItemActionType.RequestCancel };

        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionValidationService _itemActionValidationService;

        public CancelValidationService(IDailyUseItemService itemService,
                                       IDailyUseStockLocationService stockLocationService,
                                       IItemActionValidationService itemActionValidationService,
                                       IReadOnlySettingsService settingsService,
                                       IItemActionService itemActionService,
                                       IItemActionListService itemActionListService,
                                       DailyUseEventSource log) : base(itemService, stockLocationService, settingsService, log)
        {
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _itemActionValidationService = itemActionValidationService;
        }

        public EntityValidationResult ValidateBeforeAdd(Cancel entity)
        {
            // With no action, a cancel that passes the base checks always ends with
            // ItemActionListNotFound.
            return ValidateBeforeAdd(entity, null);
        }

        public EntityValidationResult ValidateBeforeAdd(Cancel entity, ItemActionView action)
        {
            var result = base.ValidateBeforeAdd(entity, action);

            // Only a critical base result stops validation here. Otherwise the later checks decide
            // the returned result.
            if (result.IsCritical)
            {
                return result;
            }

            if (action == null)
            {
                // No list id exists to log, because there is no action.
                this.Log.Log.MissingItemActionList(null);

                return Critical("ItemActionListNotFound");
            }

            var actionList = _itemActionListService.GetView(action.ItemActionListId);

            if (actionList == null)
            {
                this.Log.Log.MissingItemActionList(action.ItemActionListId);

                return Critical("ItemActionListNotFound");
            }

            if (!AllowItemActionListTypes.Contains(actionList.Type))
            {
                Log.InvalidListTypeToPerformCancel(entity, actionList);

                return Critical("InvalidListTypeForCancel");
            }

            if (actionList.Type == ItemActionType.RequestCancel)
            {
                // отмена должна быть в разрез одного ItemID 

                var actionsOfOneItem = _itemActionService.GetViews(action.ItemActionListId, action.ItemId).ToArray();

                // Adds the not-received quantities of every action for this item in the list to
                // this action's own. For example, existing actions with 2 and 3, plus 1 from this
                // action, give 6.
                int? neededQuantityOfOneItem = actionsOfOneItem.Sum(x => x.NotReceivedQuantity) + (action.NotReceivedQuantity ?? 0);
                // Total quantity minus available quantity across the item's actions. For example,
                // totals of 10 with 3 available give 7, so a need of 6 passes.
                int availableQuantityOfOneItem = actionsOfOneItem.Sum(x => x.TotalQuantity) - (actionsOfOneItem.Sum(x => x.AvailableQuantity) ?? 0);

                if (neededQuantityOfOneItem > availableQuantityOfOneItem)
                {
                    Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(action.NotReceivedQuantity ?? 0, action.AvailableQuantity ?? 0);

                    return Critical("NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems");
                }
            }
            else
            {
                // For Return lists, not-received and received quantities of this action are added.
                // For example, 2 plus 3 gives 5, which fails against 4 available.
                var neededQuantity = (action.NotReceivedQuantity ?? 0) + (action.ReceivedQuantity ?? 0);

                if (neededQuantity > (action.AvailableQuantity ?? 0))
                {
                    Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(neededQuantity, action.AvailableQuantity ?? 0);

                    return Critical("NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems");
                }
            }

            // The cancel is accepted only if the action also passes the update validation.
            return _itemActionValidationService.ValidateBeforeUpdate(action);
        }
    }
}
