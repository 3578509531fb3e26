/*
 * Validates a goods-received entry, which is accepted only together with an item action; the
 * single-argument overload throws. The two-argument overload runs the base daily-use operation
 * checks first. It then requires custom orders to be allowed in settings, the item to exist, and
 * the action list not to be a transfer list. Next it decides whether overstocking is allowed from
 * the item and its vendor's settings, and uses that decision to bound the received and
 * not-received quantities against the available quantity. Finally the item action itself is
 * validated as an update, and the first critical result found is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using ItemActionType = Eldatix.TorvaNia.Stock.DailyUse.ItemActionType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class GoodsReceivedValidationService : DailyUseOperationValidationService, IGoodsReceivedValidationService
    {
        #region Fields
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionValidationService _itemActionValidationService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        #endregion

        #region Constructors
        public GoodsReceivedValidationService(IDailyUseItemService itemService,
            IDailyUseStockLocationService stockLocationService,
            IReadOnlySettingsService settingsService,
            IItemActionListService itemActionListService,
            IItemActionValidationService itemActionValidationService,
            IVendorSettingsRepository vendorSettingsRepository,
            DailyUseEventSource log)
            : base(itemService, stockLocationService, settingsService, log)
        {
            _itemActionListService = itemActionListService;
            _itemActionValidationService = itemActionValidationService;
            _vendorSettingsRepository = vendorSettingsRepository;
        }
        #endregion

        #region Public Methods
        public EntityValidationResult ValidateBeforeAdd(GoodsReceived entity)
        {
            // Callers must use the overload that takes an ItemActionView.
            throw new NotSupportedException("Receiving goods is supported only with linked item action.");
        }

        public EntityValidationResult ValidateBeforeAdd(GoodsReceived entity, ItemActionView action)
        {
            // The base operation checks run first, and their critical result is returned
            // unchanged.
            var baseValidationResult = base.ValidateBeforeAdd(entity, action);
            if (baseValidationResult.IsCritical)
            {
                return baseValidationResult;
            }
            var settingsView = SettingsService.Get().Single();
            if (!settingsView.AreCustomOrdersAllowed)
            {
                Log.GoodsReceivedIsNotAllowedByCurrentInstallationType(entity, action);
                return Critical("GoodsReceiveIsNotAllowedByCurrentInstallationType");
            }

            // SingleOrDefault throws if several items share the id.
            var existingItem = ItemService.Get().SingleOrDefault(item => item.Id == entity.ItemId);
            if (existingItem == null)
            {
                Log.CannotFindItemForReturn(entity, Operation.Add);
                return Critical("NonExistentItemInOperationAssignation");
            }

            // With a null action the list id is null. Only a non-null list of type TransferList
            // triggers the rule below.
            var itemActionListId = action?.ItemActionListId;
            var itemActionList = _itemActionListService.GetView(itemActionListId);
            if (itemActionList != null && itemActionList.Type == ItemActionType.TransferList)
            {
                Log.ReceivedQuantityCannotBeSetTransferList(itemActionList);
                return Critical("ReceivedQuantityCannotBeSetForTransferLists");
            }

            // This is computed before action is tested for null. An item without a vendor item
            // has no vendor settings.
            var overstockingIsAllowed = OverstockingValidationHelper.IsOverstockingAllowed(existingItem, 
                existingItem.VendorItem == null ? null : _vendorSettingsRepository.Get(existingItem.VendorItem.VendorId));

            // Null quantities count as zero. For example, receiving 12 of 10 available is an
            // over-receipt. It is rejected unless overstocking is allowed, and even then only when
            // there is no list or the list is a picking list.
            if (action != null && action.ReceivedQuantity.GetValueOrDefault() 
                                               > action.AvailableQuantity.GetValueOrDefault())
            {
                if (!overstockingIsAllowed)
                {
                    Log.OverstockingNotAllowedForItemOrVendor(existingItem, existingItem.VendorItem?.VendorExternalId);
                    return Critical("OverstockingNotAllowedForItemOrVendor");
                }

                // A null list passes this rule, so an over-receipt without a list is accepted once
                // overstocking is allowed.
                if (itemActionList != null && overstockingIsAllowed
                                           && itemActionList.Type != ItemActionType.PickingList)
                {
                    Log.InvalidOrderTypeForOverstocking(itemActionList.ItemActionListId, 
                        itemActionList.Type.ToString());
                    return Critical("InvalidOrderTypeForOverstocking");
                }
            }
            // This sum is checked only when overstocking is not allowed. For example, received 6
            // plus not received 5 against 10 available gives 11 and is rejected, while 6 plus 4
            // passes.
            if (!overstockingIsAllowed && action != null)
            {
                if (action.ReceivedQuantity.GetValueOrDefault() + action.NotReceivedQuantity.GetValueOrDefault()
                    > action.AvailableQuantity.GetValueOrDefault())
                {
                    Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(
                        action.NotReceivedQuantity.GetValueOrDefault()
                          + action.ReceivedQuantity.GetValueOrDefault(),
                        action.AvailableQuantity.GetValueOrDefault());
                    return Critical("NotReceivedAndReceivedQuantityIsGreaterThanAvailableItems");
                }
            }
            // The action is validated last, after all goods-received rules have passed, and its
            // critical result is returned as is.
            var actionValidationResult = _itemActionValidationService.ValidateBeforeUpdate(action);
            if (actionValidationResult.IsCritical)
            {
                return actionValidationResult;
            }
            return new EntityValidationResult();
        }
        #endregion
    }
}
