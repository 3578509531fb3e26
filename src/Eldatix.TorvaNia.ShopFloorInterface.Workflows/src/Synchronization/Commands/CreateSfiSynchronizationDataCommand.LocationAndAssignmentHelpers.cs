/*
 * Fills four storages on the shared _context with per-device synchronization data read from
 * _dbContext for the current _timeRange. Each method loads its entity set into memory, keeps rows
 * tied to _deviceId, drops deleted rows, and compares versions against caller-supplied (Id,
 * Version) tuples before wrapping the result with CreateDataTransferStorage. The methods share no
 * state besides _context, _dbContext, _timeRange and _deviceId, so their calling order does not
 * affect each other's results.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Keeps stock locations whose storage device is _deviceId, and excludes any whose id
        /// appears in locations with a different version.
        /// </summary>
        private void AddStockLocationDevices(int[] userAssignedDeviceIds, (string DeviceId, string Serial)[] allStorageDevicesArray, (string Id, int? Version)[] locations,
            (string Id, int? Version)[] itemLocationAssignments, (string Id, int? Version)[] itemDeviceAssignments)
        {
            // The Join on device id uses default, case-sensitive string equality, and the
            // following Where then matches _deviceId ignoring case. The left join to locations
            // yields a default tuple with a null Id when there is no match. Those rows pass, and
            // matched rows pass only on equal versions. For example, LinkedEntityVersion 3 is kept
            // against entry version 3 and dropped against version 2. An id listed twice yields the
            // row once per passing entry.
            _context.StockLocationsStorage = _dbContext.Set<DailyUseStockLocation>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allStorageDevicesArray, stockLocation => stockLocation.StorageDeviceId, storageDevice => storageDevice.DeviceId,
                    (stockLocation, storageDevice) => new { stockLocation, storageDevice })
                .Where(a => string.Equals(a.storageDevice.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(locations.ToArray(), a => a.stockLocation.Id, b => b.Id, (a, joined) => new { a.stockLocation, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyLocation) => new { a, readOnlyLocation })
                .Where(a => a.readOnlyLocation.Id != null && a.a.stockLocation.LinkedEntityVersion == a.readOnlyLocation.Version ||
                            a.readOnlyLocation.Id == null)
                .Where(a => !a.a.stockLocation.IsDeleted)
                .Select(a => a.a.stockLocation)
                .CreateDataTransferStorage();
        }

        /// <summary>
        /// Unlike the other methods, this one has no device filter, and it keeps only quantities
        /// whose assignment is listed in itemLocationAssignments.
        /// </summary>
        private void AddItemLocationQuantities((string Id, int? Version)[] itemLocationAssignments, int[] userAssignedDeviceIds, (string DeviceId, string Serial)[] allLocationsArray)
        {
            // The Id != null test turns the left join into an inner join. Quantities without a
            // listed assignment are dropped, and so are those whose LinkedEntityVersion differs
            // from the listed Version.
            _context.ItemLocationQuantityStorage = _dbContext.Set<ItemLocationQuantity>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .GroupJoin(itemLocationAssignments, itemLocationQuantity => itemLocationQuantity.ItemLocationAssignmentId,
                    itemLocationAssignment => itemLocationAssignment.Id, (itemLocationQuantity, joined) => new { itemLocationQuantity, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, readOnlyItemLocationAssignment) => new { a, readOnlyItemLocationAssignment })
                .Where(a => a.readOnlyItemLocationAssignment.Id != null && a.a.itemLocationQuantity.LinkedEntityVersion == a.readOnlyItemLocationAssignment.Version)
                .Where(a => !a.a.itemLocationQuantity.IsDeleted)
                .Select(a => a.a.itemLocationQuantity)
                .CreateDataTransferStorage();
        }

        /// <summary>
        /// Keeps item-device assignments for _deviceId that are either absent from
        /// itemDeviceAssignments or listed with the same version.
        /// </summary>
        private void AddItemDeviceAssignments(int[] userAssignedDeviceIds, (string Id, int? Version)[] itemDeviceAssignments)
        {
            // The device filter runs before the join, so only this device's rows are matched. Here
            // the row's own Version is compared, not a LinkedEntityVersion.
            _context.ItemDeviceAssignmentStorage = _dbContext.Set<DailyUseItemDeviceAssignment>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Where(dailyUseAssignment => string.Equals(dailyUseAssignment.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(itemDeviceAssignments, itemDeviceAssignment => itemDeviceAssignment.Id, readOnlyItemDeviceAssignment => readOnlyItemDeviceAssignment.Id,
                    (itemDeviceAssignment, joined) => new { itemDeviceAssignment, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(),
                    (a, readOnlyItemDeviceAssignment) => new
                    {
                        a,
                        readOnlyItemDeviceAssignment
                    })
                .Where(a => a.readOnlyItemDeviceAssignment.Id != null && a.a.itemDeviceAssignment.Version == a.readOnlyItemDeviceAssignment.Version ||
                            a.readOnlyItemDeviceAssignment.Id == null)
                .Where(a => !a.a.itemDeviceAssignment.IsDeleted)
                .Select(a => a.a.itemDeviceAssignment)
                .CreateDataTransferStorage();
        }

        /// <summary>
        /// Keeps item-location assignments whose location id belongs to _deviceId, applying the
        /// same absent-or-same-version rule.
        /// </summary>
        private void AddItemLocationAssignments(int[] userAssignedDeviceIds, (string Id, int? Version)[] itemLocationAssignments, (string DeviceId, string Serial)[] allLocationsArray)
        {
            // LocationId is joined against the DeviceId field of allLocationsArray. Assignments
            // whose location is not in that array drop out before the case-insensitive _deviceId
            // check.
            _context.ItemLocationAssignmentStorage = _dbContext.Set<DailyUseItemLocationAssignment>()
                .FromTimeRange(_timeRange)
                .ToArray()
                .Join(allLocationsArray, a => a.LocationId, b => b.DeviceId, (itemLocationAssignment, location) => new {itemLocationAssignment, location})
                .Where(a => string.Equals(a.location.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
                .GroupJoin(itemLocationAssignments, a => a.itemLocationAssignment.Id, b => b.Id, (a, joined) => new { a.itemLocationAssignment, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(),
                    (a, readOnlyItemLocationAssignment) => new { a, readOnlyItemLocationAssignment })
                .Where(a => a.readOnlyItemLocationAssignment.Id != null && a.a.itemLocationAssignment.Version == a.readOnlyItemLocationAssignment.Version ||
                            a.readOnlyItemLocationAssignment.Id == null)
                .Where(a => !a.a.itemLocationAssignment.IsDeleted)
                .Select(a => a.a.itemLocationAssignment)
                .CreateDataTransferStorage();
        }
    }
}
