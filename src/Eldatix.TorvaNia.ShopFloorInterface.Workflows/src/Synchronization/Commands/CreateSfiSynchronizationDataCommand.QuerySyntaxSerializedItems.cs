/*
 * Builds the per-device synchronization payload: it reads stock locations, item action lists and
 * the in-memory serialized item and comment sets, then fills four data transfer storages on
 * _context with daily-use records from _timeRange. Lookup sets are pulled into arrays first, so
 * the joins and case-insensitive device checks run in memory. _serializedItems,
 * _serializedItemInstanceComments, _deviceId and _timeRange are read here and need values before
 * OnExecute runs.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    // ReSharper disable once UnusedType.Global
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        protected override void OnExecute()
        {
            var allLocationsArray = _dbContext.Set<StockLocation>()
                .Select(location => new {location.Id, location.DeviceId})
                .ToArray();

            // Only item actions referenced by comments are kept, and nulls are skipped; the inner
            // join below drops any quantity whose ItemActionId is not in this set.
            var allItemActionsArray = _serializedItemInstanceComments
                .Select(serializedItemInstance => serializedItemInstance.ItemActionId)
                .Where(id => id != null)
                .Distinct()
                .Select(id => new {Id = id})
                .ToArray();

            var allItemActionListsArray = _dbContext.Set<ItemActionList>()
                .Select(actionList => new {actionList.Id, actionList.DeviceId, actionList.Type})
                .ToArray();

            var serializedItems = _serializedItems
                .Select(item => new {item.Id, item.Version})
                .ToArray();

            var serializedItemInstanceComments = _serializedItemInstanceComments
                .Select(comment => new {comment.Id, comment.Version})
                .ToArray();

            // A quantity passes when its list's DeviceId or its own DeviceId matches _deviceId
            // ignoring case, or its list is NonmachiningStatus; both joins are inner, so a
            // quantity without a known list is dropped.
            _context.ItemActionQuantitiesStorage =
                (from itemAction in _dbContext.Set<ItemActionQuantity>().FromTimeRange(_timeRange).ToArray()
                    join readOnlyItemAction in allItemActionsArray on itemAction.ItemActionId equals readOnlyItemAction.Id
                    join itemActionList in allItemActionListsArray on itemAction.ItemActionListId equals itemActionList.Id
                    where string.Equals(itemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                          || string.Equals(itemAction.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                          || itemActionList.Type == ItemActionType.NonmachiningStatus
                    select itemAction)
                .CreateDataTransferStorage();

            // These lists are filtered in the database query by device or NonmachiningStatus, with
            // plain equality.
            var allItemLists = _dbContext.Set<ItemActionList>().FromTimeRange(_timeRange)
                .Where(actionList => actionList.DeviceId == _deviceId 
                                     || actionList.Type == ItemActionType.NonmachiningStatus)
                .ToArray();

            _context.ItemActionListsStorage = allItemLists
                .CreateDataTransferStorage();

            // Instances with no location, or whose location's DeviceId matches _deviceId, pass
            // first. Then && binds before ||: an instance is kept if no serialized item shares its
            // Id and it is not deleted, or if that item's Version equals LinkedEntityVersion.
            // Example: linked version 3 against item version 3 is kept, against 4 dropped.
            _context.SerializedItemStorage =
                (from dailyUseInstance in _dbContext.Set<DailyUseSerializedItemInstance>().FromTimeRange(_timeRange).ToArray()
                    join location in allLocationsArray on dailyUseInstance.StockLocationId equals location.Id into locations
                    from location in locations.DefaultIfEmpty()
                    where dailyUseInstance.StockLocationId == null
                          || string.Equals(location?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                    join serializedItem in serializedItems.ToArray() on dailyUseInstance.Id equals serializedItem.Id into joinedItems
                    from serializedItem in joinedItems.DefaultIfEmpty()
                    where serializedItem == null && !dailyUseInstance.IsDeleted
                          || serializedItem?.Version == dailyUseInstance.LinkedEntityVersion
                    select dailyUseInstance)
                .CreateDataTransferStorage(); 

            // Comments follow the same version rule with no location filter; a deleted comment
            // with no counterpart is dropped.
            _context.SerializedItemInstanceCommentStorage =
                (from dailyUseComment in _dbContext.Set<DailyUseSerializedItemInstanceComment>().FromTimeRange(_timeRange).ToArray()
                    join readOnlyComment in serializedItemInstanceComments.ToArray() on dailyUseComment.Id equals readOnlyComment.Id into joined
                    from readOnlyComment in joined.DefaultIfEmpty()
                    where readOnlyComment == null && !dailyUseComment.IsDeleted
                          || readOnlyComment?.Version == dailyUseComment.LinkedEntityVersion
                    select dailyUseComment)
                .CreateDataTransferStorage();
        }
    }
}
