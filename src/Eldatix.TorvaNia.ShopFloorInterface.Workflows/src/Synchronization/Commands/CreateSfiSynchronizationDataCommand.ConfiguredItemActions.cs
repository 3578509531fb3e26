/*
 * Builds the per-device snapshot of daily-use records that is handed on for shop-floor
 * synchronization. CreateAsync runs one filtering pass, which fills each storage on the shared
 * _context from the database records inside _timeRange. Every category is read into memory,
 * narrowed to the current _deviceId or to the item actions set up in the SFI solution settings,
 * and then left-joined against the matching current entity collection by Id. A record is kept when
 * no current entity exists or when that entity's Version equals the record's LinkedEntityVersion.
 * For some categories a record with no current entity is kept only if it is not marked deleted.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Application.Framework.Core;
using Eldatix.TorvaNia.Configuration.Controllers;
using Eldatix.TorvaNia.Configuration.SolutionSettings.Sfi;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Notifications.Client.Controllers;
using Eldatix.TorvaNia.Security.Controllers;
using Eldatix.TorvaNia.Stock.Administration.Client.Controllers;
using Eldatix.TorvaNia.Stock.Controllers;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Controllers;
using Eldatix.TorvaNia.Stock.DailyUse.Data;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data;
using Eldatix.TorvaNia.Synchronization.DailyUse.Tracking;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// The result is always InvocationCompletedResult once the pass finishes; an exception from
        /// any step propagates instead of producing a result.
        /// </summary>
        protected override async Task<HandlerInvocationResult> CreateAsync(CreateSfiSynchronizationDataClient client, CancellationToken cancellationToken)
        {
            await CreateDailyUseDataAsync(client, cancellationToken).ConfigureAwait(false);

            return new InvocationCompletedResult();
        }

        /// <summary>
        /// Steps run in dependency order. The device and location arrays are built before the
        /// storages that join on them, and the configured item actions and their lists are built
        /// before the two item-action storages that filter by them.
        /// </summary>
        private async Task CreateDailyUseDataAsync(CreateSfiSynchronizationDataClient client, CancellationToken cancellationToken)
        {
            // Times the whole filtering pass. The elapsed time is logged only when every step
            // succeeds.
            var filterStopwatch = Stopwatch.StartNew();

            // A device's reporting key is its TypeReportingKey, or its RegularReportingKey when
            // the type key is null. For example, type key null and regular key "R" gives "R".
            // Devices with neither key are dropped.
            var allStorageDevicesArray = (await client.AccessControl.Devices.FindAllAsync(cancellationToken).ConfigureAwait(false))
                .Select(x => new { x.Id, x.TypeReportingKey, x.RegularReportingKey })
                .Select(x => new { x.Id, ReportingKey = x.TypeReportingKey ?? x.RegularReportingKey })
                .Without(x => x.ReportingKey == null)
                .Select(x => new StorageDevice(x.Id, x.ReportingKey))
                .ToArray();

            // FromTimeRange is materialized with ToArray before the joins, so the joins against
            // in-memory arrays and the case-insensitive string comparison run as LINQ to Objects.
            // Modules whose StorageDeviceId matches no known device are dropped by the inner Join.
            // The GroupJoin, DefaultIfEmpty and SelectMany chain is a left outer join against
            // allStorageModules, so a module with no current counterpart survives the version
            // filter through its null branch.
            _context.StorageModulesStorage = _dbContext.Set<DailyUseStorageModule>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allStorageDevicesArray, x => x.StorageDeviceId, x => x.DeviceId, (storageModule, storageDevice) => new { storageModule, storageDevice })
                .Where(x => String.Equals(x.storageDevice.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(allStorageModules.ToArray(), x => x.storageModule.Id, x => x.Id, (left, joinedStorageModules) => new { left, joinedStorageModules })
                .SelectMany(x => x.joinedStorageModules.DefaultIfEmpty(), (a, storageModule) => new { a, storageModule })
                .Where(a => a.storageModule == null || a.storageModule.Version == a.a.left.storageModule.LinkedEntityVersion)
                .Select(x => x.a.left.storageModule)
                .CreateDataTransferStorage();

            // Every location is paired with the current _deviceId, so the location-based joins
            // below can use the same device filter as the storage devices.
            var allLocationsArray = locations
                .Select(x => new { x.Id, DeviceId = _deviceId })
                .ToArray();

            _context.StockLocationsStorage = _dbContext.Set<DailyUseStockLocation>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allLocationsArray, x => x.LocationId, x => x.Id, (stockLocation, location) => new { stockLocation, location })
                .Where(x => String.Equals(x.location.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(locations, x => x.stockLocation.Id, x => x.Id, (left, joinedStockLocations) => new { left, joinedStockLocations = joinedStockLocations.DefaultIfEmpty() })
                .SelectMany(x => x.joinedStockLocations, (a, stockLocation) => new { a, stockLocation })
                .Where(a => a.stockLocation == null || a.stockLocation.Version == a.a.left.stockLocation.LinkedEntityVersion)
                .Select(x => x.a.left.stockLocation)
                .CreateDataTransferStorage();

            // This uses the same inner join on LocationId as the stock locations, then checks the
            // version against itemLocationAssignments.
            _context.ItemLocationsStorage = _dbContext.Set<DailyUseItemLocationAssignment>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allLocationsArray, x => x.LocationId, x => x.Id, (itemLocation, location) => new { itemLocation, location })
                .Where(x => String.Equals(x.location.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(itemLocationAssignments, x => x.itemLocation.Id, x => x.Id, (left, joinedItemLocations) => new { left, joinedItemLocations = joinedItemLocations.DefaultIfEmpty() })
                .SelectMany(x => x.joinedItemLocations, (a, itemLocation) => new { a, itemLocation })
                .Where(a => a.itemLocation == null || a.itemLocation.Version == a.a.left.itemLocation.LinkedEntityVersion)
                .Select(x => x.a.left.itemLocation)
                .CreateDataTransferStorage();

            // Item-device assignments carry their own DeviceId, so they are filtered by device
            // directly, with no join.
            _context.ItemDevicesStorage = _dbContext.Set<DailyUseItemDeviceAssignment>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Where(x => String.Equals(x.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(itemDeviceAssignments, x => x.Id, x => x.Id, (itemDevice, joinedItemDevices) => new { itemDevice, joinedItemDevices = joinedItemDevices.DefaultIfEmpty() })
                .SelectMany(x => x.joinedItemDevices, (a, readOnlyItemDevice) => new { a, readOnlyItemDevice })
                .Where(a => a.readOnlyItemDevice == null || a.readOnlyItemDevice.Version == a.a.itemDevice.LinkedEntityVersion)
                .Select(x => x.a.itemDevice)
                .CreateDataTransferStorage();

            // Entries whose ItemActionType is Undefined are removed before flattening. Each
            // remaining entry then yields one ItemAction per quantity that has a Number, and
            // quantities with a null Number are discarded.
            var allItemActionsArray = _config.SolutionSettings.Sfi.TypeSpecificConfigurations
                .Select(x => new
                {
                    x.ItemActionType,
                    x.ItemActionQuantities
                })
                .Without(x => x.ItemActionType == ItemActionType.Undefined)
                .SelectMany(
                    x => x.ItemActionQuantities,
                    (left, itemActionQuantity) => new
                    {
                        left.ItemActionType,
                        ItemActionQuantity = itemActionQuantity
                    })
                .Select(x => new
                {
                    x.ItemActionType,
                    x.ItemActionQuantity.ParticipantType,
                    x.ItemActionQuantity.WorkType,
                    x.ItemActionQuantity.Key,
                    x.ItemActionQuantity.HoleSequenceNo,
                    x.ItemActionQuantity.Number
                })
                .Where(x => x.Number.HasValue)
                .Select(x => new ItemAction(x.ItemActionType, x.ParticipantType, x.WorkType, x.Number.Value, x.Key, x.HoleSequenceNo))
                .ToArray();

            // Distinct on the anonymous type compares all three properties by value. For example,
            // two quantities with the same type, participant and work type but different Keys
            // yield one list.
            var allItemActionListsArray = allItemActionsArray
                .Select(x => new
                {
                    x.ItemActionType,
                    x.ParticipantType,
                    x.WorkType
                })
                .Distinct()
                .Select(x => new ItemActionList(x.ItemActionType.StructuralValue, x.ParticipantType, x.WorkType, x.ItemActionType))
                .ToArray();

            // Only lists whose Id matches a configured list are kept. Unlike the location-based
            // storages, a list with no current counterpart is kept only if IsDeleted is false;
            // otherwise its LinkedEntityVersion must equal the current Version.
            _context.ItemActionListsStorage = _dbContext.Set<DailyUseItemActionList>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Where(x => allItemActionListsArray.Any(y => y.Id == x.Id))
                .GroupJoin(itemActionLists, x => x.Id, x => x.Id, (dailyUseItemActionList, joinedItemActionLists) => new { dailyUseItemActionList, joinedItemActionLists })
                .SelectMany(x => x.joinedItemActionLists.DefaultIfEmpty(), (a, readOnlyItemActionList) => new { a, readOnlyItemActionList })
                .Where(x => (x.readOnlyItemActionList == null && !x.a.dailyUseItemActionList.IsDeleted) || x.readOnlyItemActionList?.Version == x.a.dailyUseItemActionList.LinkedEntityVersion)
                .Select(x => x.a.dailyUseItemActionList)
                .CreateDataTransferStorage();

            // The inner Join drops actions whose ItemActionListId is not a configured list. The
            // Any check also requires a configured action with the same type, participant and work
            // type. Key, HoleSequenceNo and Number are not compared.
            _context.ItemActionsStorage = _dbContext.Set<DailyUseItemAction>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allItemActionListsArray, x => x.ItemActionListId, x => x.Id, (dailyUseItemAction, itemActionList) => new { dailyUseItemAction, itemActionList })
                .Where(x => allItemActionsArray.Any(y => y.ItemActionType == x.dailyUseItemAction.ItemActionType && y.ParticipantType == x.dailyUseItemAction.ParticipantType && y.WorkType == x.dailyUseItemAction.WorkType))
                .GroupJoin(itemActions, x => x.dailyUseItemAction.Id, x => x.Id, (a, joinedItemActions) => new { a, joinedItemActions })
                .SelectMany(x => x.joinedItemActions.DefaultIfEmpty(), (a, readonlyItemAction) => new { a, readonlyItemAction })
                .Where(x => (x.readonlyItemAction == null && !x.a.a.dailyUseItemAction.IsDeleted) || x.readonlyItemAction?.Version == x.a.a.dailyUseItemAction.LinkedEntityVersion)
                .Select(x => x.a.a.dailyUseItemAction)
                .CreateDataTransferStorage();

            // The left join followed by the non-null location check acts as an inner join: only
            // serialized items whose LocationId is one of the known locations pass. Deleted flags
            // are not checked here.
            _context.SerializedItemsStorage = _dbContext.Set<DailyUseSerializedItemInstance>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .GroupJoin(allLocationsArray, x => x.LocationId, x => x.Id, (serializedItem, joinedLocations) => new { serializedItem, joinedLocations })
                .SelectMany(x => x.joinedLocations.DefaultIfEmpty(), (a, location) => new { a, location })
                .Where(x => x.location != null)
                .GroupJoin(serializedItems, x => x.a.serializedItem.Id, x => x.Id, (itemWithLocation, joinedSerializedItemInstances) => new { itemWithLocation, joinedSerializedItemInstances = joinedSerializedItemInstances.DefaultIfEmpty() })
                .SelectMany(x => x.joinedSerializedItemInstances, (a, serializedItem) => new { a, serializedItem })
                .Where(a => a.serializedItem == null || a.serializedItem.Version == a.a.itemWithLocation.a.serializedItem.LinkedEntityVersion)
                .Select(x => x.a.itemWithLocation.a.serializedItem)
                .CreateDataTransferStorage();

            // Comments are neither restricted by location nor by device. Only the time range and
            // the version match against serializedItemInstanceComments decide which are kept.
            _context.SerializedItemInstanceComments = _dbContext.Set<DailyUseSerializedItemInstanceComment>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .GroupJoin(serializedItemInstanceComments, x => x.Id, x => x.Id, (comment, joinedSerializedItemInstanceComments) => new { comment, joinedSerializedItemInstanceComments = joinedSerializedItemInstanceComments.DefaultIfEmpty() })
                .SelectMany(x => x.joinedSerializedItemInstanceComments, (a, serializedItemInstanceComment) => new { a, serializedItemInstanceComment })
                .Where(a => a.serializedItemInstanceComment == null || a.serializedItemInstanceComment.Version == a.a.comment.LinkedEntityVersion)
                .Select(x => x.a.comment)
                .CreateDataTransferStorage();

            // A code entity qualifies when its StorageLocation.Key matches a location Id or a
            // storage module Key. Both left joins are expanded with DefaultIfEmpty, so the
            // combined check keeps it if either one matched. The version rule then matches the one
            // for item action lists: an unmatched entity must not be deleted, and a matched one
            // must have a LinkedEntityVersion equal to the current Version.
            _context.CodeEntitiesStorage = _dbContext.Set<DailyUseCodeEntity>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .GroupJoin(allLocationsArray, x => x.StorageLocation.Key, x => x.Id, (dailyUseCodeEntity, joinedLocations) => new { dailyUseCodeEntity, joinedLocations })
                .GroupJoin(allStorageModules, x => x.dailyUseCodeEntity.StorageLocation.Key, x => x.Key, (a, joinedStorageModules) => new { a, joinedStorageModules })
                .SelectMany(x => x.a.joinedLocations.DefaultIfEmpty(), (a, location) => new { a, location })
                .SelectMany(x => x.a.joinedStorageModules.DefaultIfEmpty(), (a, storageModule) => new { a, storageModule })
                .Where(x => x.a.location != null || x.storageModule != null)
                .GroupJoin(codeEntities, x => x.a.a.a.dailyUseCodeEntity.Id, x => x.Id, (a, joined) => new { a, joined })
                .SelectMany(x => x.joined.DefaultIfEmpty(), (a, readOnlyCode) => new { a, readOnlyCode })
                .Where(x => (x.readOnlyCode == null && !x.a.a.a.a.a.dailyUseCodeEntity.IsDeleted) || x.readOnlyCode?.Version == x.a.a.a.a.a.dailyUseCodeEntity.LinkedEntityVersion)
                .Select(x => x.a.a.a.a.a.dailyUseCodeEntity)
                .CreateDataTransferStorage();

            // The elapsed time covers the device query and every storage built above.
            _log($"Found DailyUse blob records in: {filterStopwatch.ElapsedMilliseconds} ms.");
        }
    }
}
