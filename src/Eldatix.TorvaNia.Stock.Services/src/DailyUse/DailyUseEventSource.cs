/*
 * Gives the daily-use stock rules one method per rejected or noteworthy situation, and each method
 * formats its arguments and forwards them to a single call on the shared daily-use
 * StockEventSource. No state is kept here: the Log property fetches
 * StockEventSource.DailyUseInstanceLog on each access. Most entities are turned into text with
 * null-conditional ToString calls, so a null entity is logged as a null string instead of failing.
 * Operation values, counts and identifiers pass through as their ToString text or unchanged.
 * Several methods forward to an event whose name differs from their own, so the method name alone
 * does not identify the logged event.
 */
using System.Collections.Generic;

using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseEventSource
    {
        public void CannotUseStockLocationForOperationBecauseOfStatus(DailyUseOperationEntity entity, StockLocationView stockLocation, Operation operation)
        {
            // If stockLocation is null, the whole chain yields null, so the status argument is
            // null as well as the location text. Otherwise Status is logged through its own
            // ToString.
            Log.CannotUseStockLocationForOperationBecauseOfStatus(operation.ToString(), stockLocation?.ToString(), entity?.ToString(), stockLocation?.Status.ToString());
        }

        public void CannotFindItemForPick(DailyUseOperationEntity pick, Operation operation)
        {
            Log.CannotFindItemForPick(operation.ToString(), pick?.ItemId, pick?.ToString());
        }

        public void CannotFindStockLocationForPick(DailyUseOperationEntity pick, Operation operation)
        {
            Log.CannotFindStockLocationForPick(operation.ToString(), pick?.StockLocationId, pick?.ToString());
        }

        public void PickQuantityMustBeGreaterThanZero(DailyUseOperationEntity pick, Operation operation)
        {
            // The quantity reaches the event as text, not as a number. A null pick makes both the
            // entity and quantity arguments null.
            Log.PickQuantityMustBeGreaterThanZero(operation.ToString(), pick?.ToString(), pick?.Quantity.ToString());
        }

        public void ItemIsNotAvailableForPick(DailyUseOperationEntity pick, Operation operation)
        {
            Log.ItemIsNotAvailableForPick(operation.ToString(), pick?.ItemId, pick?.ToString());
        }

        public void PickQuantityIsGreaterThanNumberOfAvailableItems(DailyUseOperationEntity pick, Operation operation)
        {
            // Only the operation and the pick text are logged, so the requested and available
            // counts appear only as far as the pick's ToString includes them.
            Log.PickQuantityIsGreaterThanNumberOfAvailableItems(operation.ToString(), pick?.ToString());
        }

        public void GoodsReceivedIsNotAllowedByCurrentInstallationType(GoodsReceived goodsReceived, ItemActionView actionView)
        {
            // Forwards to the GoodsReceiveIsNotAllowedByCurrentInstallationType event, whose name
            // differs slightly from this method's.
            Log.GoodsReceiveIsNotAllowedByCurrentInstallationType(goodsReceived?.ToString(), actionView?.ToString());
        }

        public void ItemNotAvailableOnStockLocationForPick(Item item, StockLocation location, Withdraw pick, Operation operation)
        {
            Log.ItemNotAvailableOnStockLocationForPick(operation.ToString(), item?.ToString(), location?.ToString(), pick?.ToString());
        }

        public void NotEnoughQuantityForWithdraw(int customerId, Operation operation, Item item, string locationId)
        {
            // Unlike most methods here, item is dereferenced directly, so a null item throws
            // NullReferenceException instead of being logged. The customer id and location id pass
            // through unformatted.
            Log.NotEnoughQuantityForWithdraw(customerId, operation.ToString(), item.ToString(), locationId);
        }

        public void CannotReturnMoreItemsToLocationThanPicked(Item item, StockLocationView stockLocation, Operation operation)
        {
            Log.CannotReturnMoreItemsToLocationThanPicked(operation.ToString(), item?.ToString(), stockLocation?.ToString());
        }

        public void ReturnQuantityMustBeGreaterThanZero(DailyUseOperationEntity @return, Operation operation)
        {
            // Reuses the PickQuantityMustBeGreaterThanZero event for returns, so only the method
            // name at the call site tells a return from a pick.
            Log.PickQuantityMustBeGreaterThanZero(operation.ToString(), @return?.ToString(), @return?.Quantity.ToString());
        }

        public void CannotFindItemForReturn(DailyUseOperationEntity @return, Operation operation)
        {
            Log.CannotFindItemForReturn(operation.ToString(), @return?.ItemId, @return?.ToString());
        }

        public void CannotFindItemForScrap(DailyUseOperationEntity scrap, Operation operation)
        {
            Log.CannotFindItemForScrap(operation.ToString(), scrap?.ItemId, scrap?.ToString());
        }

        public void CannotFindItemForCancel(DailyUseOperationEntity cancel, Operation operation)
        {
            Log.CannotFindItemForCancel(operation.ToString(), cancel?.ItemId, cancel?.ToString());
        }

        public void CannotFindStockLocationForReturn(DailyUseOperationEntity @return, Operation operation)
        {
            Log.CannotFindStockLocationForReturn(operation.ToString(), @return?.StockLocationId, @return?.ToString());
        }

        public void RestockWithoutOrderIsDisallowed(Item item)
        {
            // Only item is null-checked. When item is non-null, its VendorItem must be set, or
            // reading VendorId throws NullReferenceException.
            Log.RestockWithoutOrderIsDisallowed(item?.ToString(), item?.VendorItem.VendorId);
        }

        public void QuantityMustBeEqualToNumberOfSerializedItems(DailyUseOperationEntity entity)
        {
            // A null entity is logged with quantity 0 through the ?? fallback. For an entity with
            // Quantity 3, the event receives 3 as an int, not as text.
            Log.QuantityMustBeEqualToNumberOfSerializedItems(entity?.ToString(), entity?.Quantity ?? 0);
        }

        public void QuantityMustBeEqualToNumberOfSerializedItems(AdjustItem entity)
        {
            // Overload for AdjustItem that writes to the same event as the DailyUseOperationEntity
            // version, with the same 0 fallback for null.
            Log.QuantityMustBeEqualToNumberOfSerializedItems(entity?.ToString(), entity?.Quantity ?? 0);
        }
        public void LastSynchronizationTimeHasBeenUpdatedFromDatabase(int customerId, string deviceId,
            System.DateTimeOffset lastSynchronizationTime)
        {
            // DateTimeOffset.ToString() with no format uses the current culture, so the logged
            // text depends on the host's culture settings.
            Log.LastSynchronizationTimeHasBeenUpdatedFromDatabase(customerId, deviceId, lastSynchronizationTime.ToString());
        }

        public void RestockWitItemInStateOtherThanReleaseIsDisallowed(Item item)
        {
            Log.RestockWitItemInStateOtherThanReleaseIsDisallowed(item?.ToString());
        }

        public void ReceivekWitItemInStateOtherThanReleaseIsDisallowed(Item item)
        {
            Log.ReceiveWitItemInStateOtherThanReleaseIsDisallowed(item?.ToString());
        }

        public void PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed(Withdraw pick, Operation operation)
        {
            // Forwards to an event named for pick operations, with the same wording as the method
            // name.
            Log.PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed(operation.ToString(), pick?.ItemId, pick?.ToString());
        }

        public void ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed(DailyUseOperationEntity ret, Operation operation)
        {
            Log.ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed(operation.ToString(), ret?.ItemId, ret?.ToString());
        }

        public void CannotOperateSerializedItemWithoutSerialNumber(string action, Item item, Operation operation)
        {
            // The action text is placed after the operation in the event arguments, even though it
            // comes first in this method's parameters.
            Log.CannotOperateSerializedItemWithoutSerialNumber(operation.ToString(), action, item?.ToString());
        }

        public void RealQuantityMustBeEqualToCountOfSerialNumbers(int realQuantity, int serialNumberCount)
        {
            // Both counts pass through as ints, so the event can record, for example, 2 against 3
            // serial numbers without further formatting.
            Log.RealQuantityMustBeEqualToCountOfSerialNumbers(realQuantity, serialNumberCount);
        }

        public void SerialNumberIsInvalidForItem(IEnumerable<string> serialNumbers, Item item, Operation operation)
        {
            // Serial numbers are joined with commas, so ["A1","B2"] is logged as "A1,B2" and an
            // empty sequence as an empty string. A null sequence makes string.Join throw
            // ArgumentNullException.
            Log.SerialNumberIsInvalidForItem(operation.ToString(), string.Join(",", serialNumbers), item?.ToString());
        }

        public void SerialNumberIsNotAssignedToTheLocation(IEnumerable<string> serialNumbers, Item item, StockLocationView location, Operation operation)
        {
            // Uses the same comma joining and the same null rule for serialNumbers as the
            // invalid-serial method above. The location is added through its ToString.
            Log.SerialNumberIsNotAssignedToTheLocation(operation.ToString(), string.Join(",", serialNumbers), item?.ToString(), location?.ToString());
        }

        public void SerialNumberIsAlreadyAssignedToTheLocation(IEnumerable<string> serialNumbers, Item item, StockLocationView location, Operation operation)
        {
            // Uses the same argument shape as the not-assigned case, but logs serials that already
            // sit on the location.
            Log.SerialNumberIsAlreadyAssignedToTheLocation(operation.ToString(), string.Join(",", serialNumbers), item?.ToString(), location?.ToString());
        }

        public void CannotReturnItemBecauseCostAllocation(Item item, CostAllocationPath costAllocation)
        {
            Log.CannotReturnItemBecauseCostAllocation(item?.ToString(), costAllocation?.ToString());
        }

        public void CannotScrapNoDurableItem(DailyUseOperationEntity @return, Operation operation)
        {
            Log.CannotScrapNoDurableItem(operation.ToString(), @return?.ItemId, @return?.ToString());
        }

        public void ReceivedQuantityCannotBeSetTransferList(ItemActionListView transferList)
        {
            // Forwards to ReceivedQuantityCannotBeSetForTransferList, whose name adds a word
            // compared with this method's.
            Log.ReceivedQuantityCannotBeSetForTransferList(transferList?.ToString());
        }

        public void CannotFindStorageDeviceForStockLocation(DailyUseStockLocation stockLocation, Operation operation)
        {
            // Logs the stock location's StorageDeviceId next to the location text. Both are null
            // when stockLocation is null.
            Log.CannotFindStorageDeviceForStockLocation(operation.ToString(), stockLocation?.StorageDeviceId, stockLocation?.ToString());
        }

        public void NonUniqueNamesAreDisallowed(StockLocationView existing, DailyUseStockLocation conflicting, Operation operation)
        {
            // Both the existing view and the conflicting new location are logged, so the entry
            // shows the two entities that share the name.
            Log.NonUniqueNamesAreDisallowed(operation.ToString(), existing?.ToString(), conflicting?.ToString());
        }

        public void InvalidListTypeToPerformScrap(Scrap scrap, ItemActionListView itemActionList)
        {
            Log.InvalidListTypeToPerformScrap(scrap?.ToString(), itemActionList?.ToString());
        }

        public void InvalidListTypeToPerformCancel(Cancel scrap, ItemActionListView itemActionList)
        {
            Log.InvalidListTypeToPerformCancel(scrap?.ToString(), itemActionList?.ToString());
        }

        public void CannotAddLocationToStorageModule(Operation operation, DailyUseStockLocation location, string deviceId)
        {
            // Forwards to the CannotAddLocationToNonControlledModule event. The device id is
            // passed as given.
            Log.CannotAddLocationToNonControlledModule(operation.ToString(), location?.ToString(), deviceId);
        }

        public void SerializedItemInstanceAddedToServiceList(int customerId, string deviceId, SerializedItemInstanceView view, string item, ItemActionListView listView)
        {
            // view is dereferenced without a null check, so it must be non-null. item is already a
            // string, so item?.ToString() yields that same string or null.
            Log.SerializedItemInstanceAddedToServiceList(customerId, deviceId, item?.ToString(), view.SerialNumber, listView?.ToString());
        }

        public void StorageModuleDoesNotExist(Operation operation, string storageModuleId)
        {
            Log.StorageModuleDoesNotExist(operation.ToString(), storageModuleId);
        }

        public void CannotHaveThroughLocation(Operation operation, string location, string storageModuleId)
        {
            Log.CannotHaveThroughLocation(operation.ToString(), location, storageModuleId);
        }

        public void InvalidTX750Locations(Operation operation, string storageModuleId, int locationNo)
        {
            // The location number stays an int, and the storage module id passes through as given.
            Log.InvalidTX750Locations(operation.ToString(), storageModuleId, locationNo);
        }

        public void NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(int cancelledQuantity, int availableQuantity)
        {
            // Both quantities pass through unchanged, in cancelled-then-available order.
            Log.NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(cancelledQuantity, availableQuantity);
        }

        public void OverstockingNotAllowedForItemOrVendor(Item item, string vendorId)
        {
            Log.OverstockingNotAllowedForItemOrVendor(item?.ToString(), vendorId);
        }

        public void InvalidOrderTypeForOverstocking(string orderId, string orderType)
        {
            Log.InvalidOrderTypeForOverstocking(orderId, orderType);
        }

        public void AvailableQuantityIsGreaterThanNumberOfAvailableItems(int availableQuantity, int totalQuantity, string actionId)
        {
            // The two quantities and the action id are forwarded in the same order they arrive.
            Log.AvailableQuantityIsGreaterThanNumberOfAvailableItems(availableQuantity, totalQuantity, actionId);
        }

        public void SerialInstanceStatusIsMissing(int customerId, string serialNumber, Item item, Operation operation)
        {
            Log.SerialInstanceStatusIsMissing(customerId, operation.ToString(), serialNumber, item?.ToString());
        }

        public void ItemLocationAssignmentDoesNotExist(Operation operation, string entity)
        {
            // entity is a string, so ToString returns it unchanged. A null entity still throws
            // NullReferenceException, because no null-conditional is used.
            Log.ItemLocationAssignmentDoesNotExist(operation.ToString(), entity.ToString());
        }

        public void InvalidQuantityValue(int customerId, string operation, int quantity)
        {
            // These last methods take plain strings and ints and pass them through without any
            // formatting, so null strings reach the event unchanged.
            Log.InvalidQuantityValue(customerId, operation, quantity);
        }

        public void MaximumQuantityLimitedToOne(int customerId, string operation, string storageDevice, string entity,
            int realQuantity)
        {
            Log.MaximumQuantityLimitedToOne(customerId, operation, storageDevice, entity, realQuantity);
        }

        public void DefinedItemCannotBeAdjusted(int customerId, string operation, string item)
        {
            Log.DefinedItemCannotBeAdjusted(customerId, operation, item);
        }

        /// <summary>
        /// Evaluated on every call, so each method uses whatever instance
        /// StockEventSource.DailyUseInstanceLog returns at that moment.
        /// </summary>
        public StockEventSource Log => StockEventSource.DailyUseInstanceLog;
    }
}
