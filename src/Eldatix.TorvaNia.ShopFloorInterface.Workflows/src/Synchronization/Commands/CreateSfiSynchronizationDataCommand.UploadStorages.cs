/*
 * Gathers, for one device (_deviceId) and the window _timeRange, the daily-use records that should
 * be uploaded for synchronization, and stores each filtered set on _context. It first loads
 * Id/Version snapshots of the read-only entities and builds merged lookups of stock locations,
 * item actions and item action lists. Each later block reads one daily-use type in the time range,
 * narrows it to this device, and left-joins it to the read-only snapshot by Id. A row is normally
 * kept when it has no read-only counterpart and is not deleted, or when its LinkedEntityVersion
 * equals the read-only Version; some types also keep rows marked PendingSynchronization.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using StorageModule = Eldatix.TorvaNia.Stock.StorageModule;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// The snapshot queries at the top run once, outside the retry lambdas, so a retry of any
        /// later block rebuilds only its own daily-use query and reuses the same snapshot arrays.
        /// The blocks fill separate _context properties and read only these arrays, so one block's
        /// result does not feed another.
        /// </summary>
        protected override void OnExecute()
        {
            // Sorting by IsDeleted puts false before true, so a non-deleted device row is
            // preferred when several share the id. With no matching device, FirstOrDefault gives
            // the default value. stockType is read only by the item action filter further down.
            var stockType = _dbContext.Set<Device>().Where(x => x.Id == _deviceId).OrderBy(x => x.IsDeleted).Select(x => x.Stock.Type).FirstOrDefault();
            // Only this device's non-deleted storage devices are loaded. Later joins against this
            // array act as the device filter for storage modules, stock locations and the merged
            // location lookup.
            var allStorageDevices = _dbContext.Set<StorageDevice>().Where(x =>  !x.IsDeleted && x.DeviceId == _deviceId).Select(x => new {Id = x.Id, DeviceId = x.DeviceId}).ToArray();
            // Keeps DeviceId alongside Id and Version so that code entities attached to a storage
            // module can be matched to the device without another query.
            var allStorageModules = _dbContext.Set<StorageModule>().Where(x => !x.IsDeleted && x.StorageDevice.DeviceId == _deviceId).Select(x => new { Id = x.Id, Version = x.Version, DeviceId = x.StorageDevice.DeviceId }).ToArray();
            var locations = _dbContext.Set<StockLocation>().Where(x => !x.IsDeleted && x.StorageDevice.DeviceId == _deviceId).Select(x => new { x.Id, x.Version }).ToArray();
            // Reaches the device through the location's storage device. This snapshot drives the
            // version check for item location assignments and also acts as the device filter for
            // item location quantities.
            var itemLocationAssignments = _dbContext.Set<ItemLocationAssignment>().Where(x => !x.IsDeleted && x.Location.StorageDevice.DeviceId == _deviceId).Select(x => new { x.Id, x.Version }).ToArray();
            var itemDeviceAssignments = _dbContext.Set<ItemDeviceAssignment>().Where(x => !x.IsDeleted && x.DeviceId == _deviceId).Select(x => new { x.Id, x.Version }).ToArray();
            // Serialized items, their comments, code entities, user keys, item actions and item
            // action lists are snapshotted for all devices; for these types any device narrowing
            // happens inside the matching upload block.
            var serializedItems = _dbContext.Set<SerializedItemInstance>().Where(x => !x.IsDeleted)
                .Select(x => new { x.Id, x.Version }).ToArray();
            var serializedItemInstanceComments = _dbContext.Set<SerializedItemInstanceComment>().Where(x => !x.IsDeleted)
                .Select(x => new { x.Id, x.Version }).ToArray();
            var codeEntities = _dbContext.Set<CodeEntity>().Where(x => !x.IsDeleted)
                .Select(x => new { x.Id, x.Version }).ToArray();
            // User keys live in the access-control context, so this snapshot and the user key
            // block below both query _dbContextAccessControl rather than _dbContext.
            var userKeyEntities = _dbContextAccessControl.Set<UserKey>().Where(x => !x.IsDeleted).Select(x => new { x.Id, x.Version }).ToArray();
            var itemActions = _dbContext.Set<ItemAction>().Where(x => !x.IsDeleted).Select(x => new { x.Id, x.Version }).ToArray();
            var itemActionLists = _dbContext.Set<ItemActionList>().Where(x => !x.IsDeleted).Select(x => new { x.Id, x.Version }).ToArray();
            // Builds an Id to DeviceId lookup of stock locations. All daily-use locations,
            // including deleted ones and ones outside the time range, are materialized and then
            // inner-joined to this device's storage devices: SelectMany without DefaultIfEmpty
            // drops locations with no match. Read-only locations are appended with DeviceId set to
            // _deviceId. Because this runs in memory, GroupBy keeps the first item in each group,
            // so a daily-use entry wins over a read-only one with the same Id.
            var allLocationsArray = _dbContext.Set<DailyUseStockLocation>()
                .Select(
                    x =>
                        new
                        {
                            x.Id,
                            x.StorageDeviceId
                        }).ToArray()
                .GroupJoin(
                    allStorageDevices,
                    stockLocation => stockLocation.StorageDeviceId,
                    storageDevice => storageDevice.Id,
                    (stockLocation, storageDevices) => new
                    {
                        stockLocation,
                        storageDevices
                    })
                .SelectMany(
                    a => a.storageDevices,
                    (a, storageDevice) => new
                    {
                        a.stockLocation.Id,
                        storageDevice.DeviceId
                    }).Concat(
                        locations.Select(
                            x => new
                            {
                                x.Id,
                                DeviceId = _deviceId
                            })).GroupBy(x => x.Id).Select(x => x.FirstOrDefault()).ToArray();

            // Merges daily-use item action lists with non-deleted read-only ones into one row per
            // Id. The whole expression is composed as a single database query before ToArray, so
            // no ordering decides which source's row represents a duplicated Id.
            var allItemActionListsArray = _dbContext.Set<DailyUseItemActionList>().Select(x => new { x.Id, x.DeviceId, x.Type }).Concat(_dbContext.Set<ItemActionList>().Where(x => !x.IsDeleted).Select(x=> new { x.Id, x.DeviceId, x.Type })).GroupBy(x => x.Id, x => new { x.Id, x.DeviceId, x.Type }).Select(x => x.FirstOrDefault()).ToArray();
            // Merges daily-use and read-only item actions and keeps one per Id. A daily-use entry
            // is tagged Type 1 and ranked by its LinkedEntityVersion; a read-only entry is tagged
            // Type 0 and ranked by its own Version. The highest rank wins, and on a tie the higher
            // Type wins. For example, read-only Version 5 with daily-use LinkedEntityVersion 5
            // selects the daily-use entry, while a daily-use LinkedEntityVersion of 4 selects the
            // read-only entry. The chosen entry's Version is what item action quantities are later
            // compared against.
            var allItemActionsArray = _dbContext.Set<DailyUseItemAction>().Select(
                x => new
                {
                    x.Id,
                    x.ItemActionListId,
                    x.DeviceId,
                    x.Version,
                    Type = 1,
                    OrderVersion = x.LinkedEntityVersion
                }).ToArray().Concat(_dbContext.Set<ItemAction>().Where(x => !x.IsDeleted).Select(
                x => new
                {
                    x.Id,
                    x.ItemActionListId,
                    x.DeviceId,
                    x.Version,
                    Type = 0,
                    OrderVersion = x.Version
                }).ToArray()).GroupBy(x => x.Id, x => new { x.Id, x.ItemActionListId, x.DeviceId, x.Version, x.Type, x.OrderVersion })
            .Select(
                x =>
                    x.OrderByDescending(action => action.OrderVersion)
                        .ThenByDescending(action => action.Type)
                        .FirstOrDefault())
                        .ToArray();
                
            // Daily-use storage modules in the time range are inner-joined to this device's
            // storage devices, then left-joined to read-only modules by Id. After ToArray the work
            // runs in memory, so the DeviceId test is an ordinal ignore-case comparison done by
            // .NET. Since && binds tighter than ||, a module is kept when it is new and not
            // deleted, or when its LinkedEntityVersion matches the read-only Version. In the
            // second case it is kept even if it is marked deleted.
            ExecuteInRetryMode(() =>
            {
                _context.StorageModulesStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseStorageModule>(_dbContext.Set<DailyUseStorageModule>().FromTimeRange(_timeRange).ToArray()
                    .Join(allStorageDevices, dailyUseStorageModule => dailyUseStorageModule.StorageDeviceId, storageDevice => storageDevice.Id, (dailyUseStorageModule, storageDevice) => new
                    {
                        dailyUseStorageModule, storageDevice
                    })
                    .Where(a => string.Equals(a.storageDevice.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(allStorageModules, a => a.dailyUseStorageModule.Id, readOnlyStorageModule => readOnlyStorageModule.Id, (a, joined) => new
                    {
                        a,
                        joined
                    })
                    .SelectMany(a => a.joined.DefaultIfEmpty(),
                        (a, readOnlyStorageModule) => new
                        {
                            a,
                            readOnlyStorageModule
                        })
                    .Where(a => a.readOnlyStorageModule == null && !a.a.a.dailyUseStorageModule.IsDeleted || a.readOnlyStorageModule?.Version == a.a.a.dailyUseStorageModule.LinkedEntityVersion)
                    .Select(a => a.a.a.dailyUseStorageModule));
            }, 1, 3, Token);
            // Applies the same pattern as storage modules to stock locations: an inner join to
            // this device's storage devices, then the new-and-not-deleted or version-match test
            // against the read-only location snapshot.
            ExecuteInRetryMode(() =>
            {

                _context.StockLocationsStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseStockLocation>(_dbContext.Set<DailyUseStockLocation>().FromTimeRange(_timeRange).ToArray()
                    .Join(allStorageDevices, dailyUseStockLocation => dailyUseStockLocation.StorageDeviceId, storageDevice => storageDevice.Id, (dailyUseStockLocation, storageDevice) => new
                    {
                        dailyUseStockLocation,
                        storageDevice
                    })
                    .Where(a => string.Equals(a.storageDevice.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(locations, a => a.dailyUseStockLocation.Id, readOnlyStockLocation => readOnlyStockLocation.Id, (a, joined) => new
                    {
                        a,
                        joined
                    })
                    .SelectMany(a => a.joined.DefaultIfEmpty(),
                        (a, readOnlyStockLocation) => new
                        {
                            a,
                            readOnlyStockLocation
                        })
                    .Where(a => a.readOnlyStockLocation == null && !a.a.a.dailyUseStockLocation.IsDeleted || a.readOnlyStockLocation?.Version == a.a.a.dailyUseStockLocation.LinkedEntityVersion)
                    .Select(a => a.a.a.dailyUseStockLocation));
            }, 1, 3, Token);
            // Item location quantities have no daily-use counterpart type. SelectMany here has no
            // DefaultIfEmpty, so it acts as an inner join. A quantity is kept only if its
            // assignment exists in this device's read-only snapshot, its LinkedEntityVersion
            // equals that assignment's Version, and it is not deleted.
            ExecuteInRetryMode(() =>
            {

                _context.ItemLocationQuantityStorage = SynchronizationExtension.CreateDataTransferStorage<ItemLocationQuantity>(_dbContext.Set<ItemLocationQuantity>().FromTimeRange(_timeRange).ToArray()
                    .GroupJoin(itemLocationAssignments, itemLocationQuantity => itemLocationQuantity.ItemLocationAssignmentId, itemLocationAssignment => itemLocationAssignment.Id,
                        (itemLocationQuantity, joined) => new
                        {
                            itemLocationQuantity,
                            joined
                        })
                    .SelectMany(a => a.joined, (a, readOnlyItemLocationAssignment) => new
                    {
                        a,
                        readOnlyItemLocationAssignment
                    })
                    .Where(a => a.readOnlyItemLocationAssignment != null && a.a.itemLocationQuantity.LinkedEntityVersion == a.readOnlyItemLocationAssignment.Version)
                    .Where(a => !a.a.itemLocationQuantity.IsDeleted)
                    .Select(a => a.a.itemLocationQuantity));
            }, 1, 3, Token);

            // Assignments are matched to the device directly by DeviceId, without case. A row
            // marked PendingSynchronization is kept whatever its deleted flag or version.
            // Otherwise the usual new-and-not-deleted or version-match test applies.
            ExecuteInRetryMode(() =>
            {

                _context.ItemDeviceAssignmentStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseItemDeviceAssignment>(_dbContext.Set<DailyUseItemDeviceAssignment>().FromTimeRange(_timeRange).ToArray()
                    .Where(dailyUseAssignment => string.Equals(dailyUseAssignment.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(itemDeviceAssignments, dailyUseAssignment => dailyUseAssignment.Id, itemDeviceAssignment => itemDeviceAssignment.Id,
                        (dailyUseAssignment, joined) => new
                        {
                            dailyUseAssignment,
                            joined
                        })
                    .SelectMany(a => a.joined.DefaultIfEmpty(), (a, itemDeviceAssignment) => new
                    {
                        a,
                        itemDeviceAssignment
                    })
                    .Where(
                        a =>
                            a.a.dailyUseAssignment.PendingSynchronization ||
                            a.itemDeviceAssignment == null && !a.a.dailyUseAssignment.IsDeleted ||
                            a.itemDeviceAssignment?.Version == a.a.dailyUseAssignment.LinkedEntityVersion)
                    .Select(a => a.a.dailyUseAssignment));
            }, 1, 3, Token);

            // The inner join on LocationId against the merged location lookup keeps only
            // assignments whose location is tied to this device. An assignment at a location
            // missing from the lookup is dropped. The rest are kept if pending, or if they pass
            // the usual test against the read-only assignment snapshot.
            ExecuteInRetryMode(() =>
            {

                _context.ItemLocationAssignmentStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseItemLocationAssignment>(_dbContext.Set<DailyUseItemLocationAssignment>().FromTimeRange(_timeRange).ToArray()
                    .Join(allLocationsArray, dailyUseAssignment => dailyUseAssignment.LocationId, location => location.Id,
                        (dailyUseAssignment, location) => new
                        {
                            dailyUseAssignment,
                            location
                        })
                    .Where(a => string.Equals(a.location?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(itemLocationAssignments, a => a.dailyUseAssignment.Id, readOnlyItemLocationAssignment => readOnlyItemLocationAssignment.Id, (a, joined) => new
                    {
                        a,
                        joined
                    })
                    .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyItemLocationAssignment) => new
                    {
                        a,
                        readOnlyItemLocationAssignment
                    })
                    .Where(a =>
                            a.a.a.dailyUseAssignment.PendingSynchronization ||
                            a.readOnlyItemLocationAssignment == null && !a.a.a.dailyUseAssignment.IsDeleted ||
                            a.readOnlyItemLocationAssignment?.Version == a.a.a.dailyUseAssignment.LinkedEntityVersion)
                    .Select(a => a.a.a.dailyUseAssignment));
            }, 1, 3, Token);

            // Each quantity is joined to its item action picked in the merged actions array and
            // then to that action's list. Quantities whose action or list is absent from those
            // arrays drop out. A quantity passes the device filter when the list or the action
            // belongs to this device, or when the list type is ItemQuantityAdjustment on any
            // device. It is then kept if pending or if its LinkedEntityVersion equals the picked
            // action's Version. This block has no IsDeleted check.
            ExecuteInRetryMode(() =>
            {

                _context.ItemActionQuantitiesStorage =
                    SynchronizationExtension.CreateDataTransferStorage<ItemActionQuantity>(_dbContext.Set<ItemActionQuantity>().FromTimeRange(_timeRange).ToArray()
                        .Join(allItemActionsArray, itemActionQuantity => itemActionQuantity.ItemActionId, itemAction => itemAction.Id,
                            (itemActionQuantity, itemAction) => new
                            {
                                itemActionQuantity,
                                itemAction
                            })
                        .Join(allItemActionListsArray, a => a.itemAction.ItemActionListId, itemActionList => itemActionList.Id, (a, itemActionList) => new
                        {
                            a,
                            itemActionList
                        })
                        .Where(a => string.Equals(a.itemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase) || string.Equals(a.a.itemAction.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase) || a.itemActionList.Type == ItemActionType.ItemQuantityAdjustment)
                        .Where(a =>
                            a.a.itemActionQuantity.PendingSynchronization ||
                            a.a.itemActionQuantity?.LinkedEntityVersion == a.a.itemAction.Version)
                        .Select(a => a.a.itemActionQuantity));
            }, 1, 3, Token);

            // The location join is a left join. An instance with no StockLocationId passes the
            // device filter. An instance whose StockLocationId is not in the lookup gets a null
            // location and is dropped. Surviving instances then take the usual new-and-not-deleted
            // or version-match test against all read-only serialized items.
            ExecuteInRetryMode(() =>
            {
                _context.SerializedItemStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseSerializedItemInstance>(
                    _dbContext.Set<DailyUseSerializedItemInstance>().FromTimeRange(_timeRange).ToArray()
                    .GroupJoin(allLocationsArray, dailyUseInstance => dailyUseInstance.StockLocationId, location => location.Id,
                        (dailyUseInstance, joinedStockLocations) => new
                        {
                            dailyUseInstance,
                            joinedStockLocations
                        })
                    .SelectMany(a => a.joinedStockLocations.DefaultIfEmpty(), (a, location) => new
                    {
                        a,
                        location
                    })
                    .Where(a => a.a.dailyUseInstance.StockLocationId == null || string.Equals(a.location?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(serializedItems, a => a.a.dailyUseInstance.Id, instance => instance.Id, (a, joined) => new
                    {
                        a, 
                        joined
                    })
                    .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyInstance) => new
                    {
                        a,
                        readOnlyInstance
                    })
                    .Where(a => a.readOnlyInstance == null && !a.a.a.a.dailyUseInstance.IsDeleted ||
                                a.readOnlyInstance?.Version == a.a.a.a.dailyUseInstance.LinkedEntityVersion)
                    .Select(a => a.a.a.a.dailyUseInstance));
            }, 1, 3, Token);

            // Comments are not narrowed by device; only the new-and-not-deleted or version-match
            // test against the read-only comment snapshot decides.
            ExecuteInRetryMode(() =>
            {
                _context.SerializedItemInstanceCommentStorage =
                    SynchronizationExtension.CreateDataTransferStorage<DailyUseSerializedItemInstanceComment>(_dbContext
                    .Set<DailyUseSerializedItemInstanceComment>().FromTimeRange(_timeRange).ToArray()
                    .GroupJoin(serializedItemInstanceComments, dailyUseComment => dailyUseComment.Id, readOnlyComment => readOnlyComment.Id,
                        (dailyUseComment, joined) => new {
                            dailyUseComment,
                            joined
                        })
                    .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyComment) => new {
                        a,
                        readOnlyComment
                    })
                    .Where(a => a.readOnlyComment == null && !a.a.dailyUseComment.IsDeleted || a.readOnlyComment?.Version == a.a.dailyUseComment.LinkedEntityVersion)
                    .Select(a => a.a.dailyUseComment));
            }, 1, 3, Token);

            // Code entities are attached either to stock locations or to storage modules through a
            // composite key of EntityId and EntityType. The anonymous-type keys compare both
            // members with default equality, so EntityType must match "StockLocation" or
            // "StorageModule" exactly, including case. An entity is kept when its location or
            // module belongs to this device, or when its EntityType is neither of those two,
            // whatever the device. Six levels of wrapping lie between the final row and
            // dailyUseCodeEntity, which explains the long a chains in the last filter.
            ExecuteInRetryMode(() =>
            {
                _context.CodeEntityStorage =
                    SynchronizationExtension.CreateDataTransferStorage<DailyUseCodeEntity>(_dbContext.Set<DailyUseCodeEntity>().FromTimeRange(_timeRange).ToArray()
                    .GroupJoin(allLocationsArray, dailyUseCodeEntity => new
                    {
                        dailyUseCodeEntity.EntityId,
                        dailyUseCodeEntity.EntityType
                    }, location => new
                    {
                        EntityId = location.Id,
                        EntityType = "StockLocation"
                    }, (dailyUseCodeEntity, joinedStockLocations) => new
                    {
                        dailyUseCodeEntity,
                        joinedStockLocations
                    })
                .GroupJoin(allStorageModules, a => new
                {
                    a.dailyUseCodeEntity.EntityId,
                    a.dailyUseCodeEntity.EntityType
                }, storageModule => new
                {
                    EntityId = storageModule.Id,
                    EntityType = "StorageModule"
                }, (a, joinedStorageModules) => new
                {
                    a,
                    joinedStorageModules
                })
                .SelectMany(a => a.a.joinedStockLocations.DefaultIfEmpty(), (a, location) => new
                {
                    a,
                    location
                })
                .SelectMany(a => a.a.joinedStorageModules.DefaultIfEmpty(), (a, storageModule) => new
                {
                    a,
                    storageModule
                })
                .Where(a => string.Equals(a.a.location?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(a.storageModule?.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase)
                            || a.a.a.a.dailyUseCodeEntity.EntityType != "StockLocation" && a.a.a.a.dailyUseCodeEntity.EntityType != "StorageModule")
                .GroupJoin(codeEntities, a => a.a.a.a.dailyUseCodeEntity.Id, readOnlyCode => readOnlyCode.Id, (a, joined) => new
                {
                    a,
                    joined
                })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyCode) => new
                {
                    a,
                    readOnlyCode
                })
                .Where(a => a.readOnlyCode == null && !a.a.a.a.a.a.dailyUseCodeEntity.IsDeleted || a.readOnlyCode?.Version == a.a.a.a.a.a.dailyUseCodeEntity.LinkedEntityVersion)
                .Select(a => a.a.a.a.a.a.dailyUseCodeEntity));
            }, 1, 3, Token);

            // Fingerprint keys are excluded before the time-range filter and ToArray, so they are
            // never loaded. No device filter applies; the remaining keys take the usual version
            // test against the read-only user key snapshot.
            ExecuteInRetryMode(() =>
            {
                _context.UserKeyStorage =
                    SynchronizationExtension.CreateDataTransferStorage<DailyUseUserKey>(_dbContextAccessControl.Set<DailyUseUserKey>().Where(x => x.Type != DailyUseUserKeyType.Fingerprint).FromTimeRange(_timeRange).ToArray()
                    .GroupJoin(userKeyEntities, dailyUseUserKey => dailyUseUserKey.Id, readOnlyUK => readOnlyUK.Id, (dailyUseUserKey, joined) => new
                    {
                        dailyUseUserKey,
                        joined
                    })
                    .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyUK) => new
                    {
                        a,
                        readOnlyUK
                    })
                    .Where(
                        a =>
                            a.readOnlyUK == null && !a.a.dailyUseUserKey.IsDeleted ||
                            a.readOnlyUK?.Version == a.a.dailyUseUserKey.LinkedEntityVersion)
                    .Select(a => a.a.dailyUseUserKey));
            }, 1, 3, Token);

            // Lists are narrowed by their own DeviceId, without case, and then take the usual
            // new-and-not-deleted or version-match test against the read-only list snapshot.
            ExecuteInRetryMode(() =>
            {
                _context.ItemActionListStorage = SynchronizationExtension.CreateDataTransferStorage<DailyUseItemActionList>(_dbContext.Set<DailyUseItemActionList>().FromTimeRange(_timeRange).ToArray()
                    .Where(dailyUseItemActionList => string.Equals(dailyUseItemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(itemActionLists, dailyUseItemActionList => dailyUseItemActionList.Id, readOnlyItemActionList => readOnlyItemActionList.Id,
                        (dailyUseItemActionList, joinedItemActionLists) => new
                        {
                            dailyUseItemActionList,
                            joinedItemActionLists
                        })
                    .SelectMany(a => a.joinedItemActionLists.DefaultIfEmpty(), (a, readOnlyItemActionList) => new
                    {
                        a,
                        readOnlyItemActionList
                    })
                    .Where(
                        a =>
                            a.readOnlyItemActionList == null && !a.a.dailyUseItemActionList.IsDeleted ||
                            a.readOnlyItemActionList?.Version == a.a.dailyUseItemActionList.LinkedEntityVersion)
                    .Select(a => a.a.dailyUseItemActionList));
            }, 1, 3, Token);

            // Each action is inner-joined to its list in the merged list array; an action whose
            // list is absent there drops out. It passes the device filter if its own DeviceId or
            // its list's DeviceId matches. It also passes if this device's stock is
            // StockType.Vending and the list is an ItemQuantityAdjustment, whichever device owns
            // the list. The usual version test against read-only actions follows.
            ExecuteInRetryMode(() =>
            {
                _context.ItemActionStorage =
                    SynchronizationExtension.CreateDataTransferStorage<DailyUseItemAction>(_dbContext.Set<DailyUseItemAction>().FromTimeRange(_timeRange).ToArray()
                    .Join(allItemActionListsArray, dailyUseItemAction => dailyUseItemAction.ItemActionListId, itemActionList => itemActionList.Id,
                        (dailyUseItemAction, itemActionList) => new
                        {
                            dailyUseItemAction,
                            itemActionList
                        })
                    .Where(a => 
                        (stockType == StockType.Vending && a.itemActionList.Type == ItemActionType.ItemQuantityAdjustment) ||
                        string.Equals(a.itemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase) || string.Equals(a.dailyUseItemAction.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                    .GroupJoin(itemActions, a => a.dailyUseItemAction.Id, readOnlyItemAction => readOnlyItemAction.Id, (a, joinedItemActions) => new
                    {
                        a,
                        joinedItemActions
                    })
                    .SelectMany(a => a.joinedItemActions.DefaultIfEmpty(), (a, readonlyItemAction) => new
                    {
                        a,
                        readonlyItemAction
                    })
                    .Where(
                        a =>
                            a.readonlyItemAction == null && !a.a.a.dailyUseItemAction.IsDeleted ||
                            a.readonlyItemAction?.Version == a.a.a.dailyUseItemAction.LinkedEntityVersion)
                    .Select(a => a.a.a.dailyUseItemAction));
            }, 1, 3, Token);

            // User views take no version comparison and no device narrowing: every non-deleted
            // view in the time range is uploaded.
            ExecuteInRetryMode(() =>
            {
                _context.UserViewStorage =
                    SynchronizationExtension.CreateDataTransferStorage<UserView>(
                        _dbContextAccessControl.Set<UserView>()
                            .FromTimeRange(_timeRange).ToArray()
                            .Where(userView => !userView.IsDeleted));
            }, 1, 3, Token);
        }
    }
}
