/*
 * Builds read-only views over daily-use item-to-location assignments for one device. The item
 * availability view filters assignments to one item, groups them per item and location, and sums
 * their quantities. The location view left-joins every stock location of the device with that
 * device's assignments grouped by location, so a location without assignments still appears, with
 * a count of zero. Both methods group in the query, switch to in-memory evaluation with
 * AsEnumerable for the projection, and wrap the in-memory sequence back with AsQueryable, so any
 * operator a caller adds runs in memory, not against the store.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System;
    using System.Data;
    using System.Linq;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Stock.Contracts;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts;
    using Eldatix.TorvaNia.Stock.Lookups;

    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        /// <summary>
        /// Returns one row per location holding the given item on the given device, with the
        /// quantity summed over all assignments of that item at that location.
        /// </summary>
        public IQueryable<ItemAvailabilityView> GetItemAvailabilityView(string deviceId, string itemId)
        {
            // Keeps only assignments for the requested item whose location's storage device
            // carries the requested device id, on top of the device filter passed to
            // GetEntitiesViews.
            var assignments = this.GetEntitiesViews(deviceId: deviceId)
                .Where(e => e.ItemId == itemId && e.Location.StorageDevice.DeviceId == deviceId);

            // Grouping by item and location lets First() supply the shared location, device and
            // stock fields, since every row in a group has the same location. For example, two
            // assignments of one item at one location with quantities 3 and 4 give a single view
            // with Quantity 7. The Select is lazy, so Guid.NewGuid runs again on each enumeration
            // and the Id of a row changes between enumerations.
            var result = assignments
                .GroupBy(e => new { e.ItemId, e.LocationId })
                .AsEnumerable()
                .Select(
                        i => new ItemAvailabilityView
                             {
                                 Id = Guid.NewGuid().ToString(),
                                 ItemId = i.First().ItemId,
                                 Quantity = i.Sum(x => x.Quantity),
                                 Location = i.First().Location.DisplayName,
                                 DeviceId = i.First().Location.StorageDevice.DeviceId,
                                 DeviceName = i.First().Location.StorageDevice.Device.Name,
                                 StorageDeviceId = i.First().Location.StorageDeviceId,
                                 StorageDeviceName = i.First().Location.StorageDevice.Name,
                                 StockId = i.First().Location.StorageDevice.Device.StockId,
                                 StockName = i.First().Location.StorageDevice.Device.Stock.Name
                             });

            // The result is an in-memory sequence, so filters or paging added to this IQueryable
            // by a caller run as LINQ to Objects.
            return result.AsQueryable();
        }

        /// <summary>
        /// Returns one view per stock location of the device, sorted by display name, listing the
        /// items assigned there and their location rules.
        /// </summary>
        public IQueryable<ItemAssignmentStockLocationView> GetItemAssignmentStockLocationViews(string deviceId)
        {
            // Groups the device's assignments by LocationId, so each location id appears as the
            // key of at most one group. The grouping is deferred and is only enumerated when the
            // join below is enumerated.
            var assignmentGroupingByLocation = this.GetEntitiesViews(deviceId)
                                                .GroupBy(assignment => assignment.LocationId)
                                                .AsEnumerable();

            // GroupJoin followed by SelectMany over DefaultIfEmpty forms a left outer join done in
            // memory. Group keys are unique, so each location matches zero or one group and yields
            // exactly one view. With no match, assignment is null, which gives ItemsAssigned 0 and
            // a null AssignedItems rather than an empty array. A location with two assignments
            // gives ItemsAssigned 2 and two entries. IsOpenStorageDevice is true for both open
            // storage and coil devices. StorageModuleName is read only when StorageModuleId is
            // set, so a location without a module gets null.
            var locationsWithAssignments = this._dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId)
                                            .AsEnumerable()
                                            .GroupJoin(
                                                        assignmentGroupingByLocation,
                                                        location => location.Id,
                                                        assignment => assignment.Key,
                                                        (location, joined) => new { location, joined })
                                            .SelectMany(a => a.joined.DefaultIfEmpty(), (a, assignment) => new ItemAssignmentStockLocationView
                                                                                                           {
                                                                                                               Id = a.location.Id,
                                                                                                               StockLocationId = a.location.Id,
                                                                                                               StockLocationName = a.location.DisplayName,
                                                                                                               Name = a.location.Name,
                                                                                                               StorageDeviceId = a.location.StorageDeviceId,
                                                                                                               StorageDeviceName = a.location.StorageDevice.Name,
                                                                                                               StorageModuleId = a.location.StorageModuleId,
                                                                                                               StorageModuleName = a.location.StorageModuleId == null ? null : a.location.StorageModule.Name,
                                                                                                               IsOpenStorageDevice = a.location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice
                                                                                                                                     || a.location.StorageDevice.DeviceType == DeviceType.Coil,
                                                                                                               IsCoilStorageDevice = a.location.StorageDevice.DeviceType == DeviceType.Coil,
                                                                                                               Capabilities = (long)a.location.StorageDevice.Capabilities,
                                                                                                               HandlingRecycle = a.location.HandlingRecycle,
                                                                                                               Status = a.location.Status,
                                                                                                               Dimensions = a.location.Dimension,
                                                                                                               Scale = a.location.Scale,
                                                                                                               Offset = a.location.Offset,
                                                                                                               X = a.location.X,
                                                                                                               Y = a.location.Y,
                                                                                                               Z = a.location.Z,
                                                                                                               ItemsAssigned = assignment?.Count() ?? 0,
                                                                                                               AssignedItems = assignment?.Select(
                                                                                                                                               x => new ItemAssignmentView
                                                                                                                                                    {
                                                                                                                                                        ItemId = x.ItemId, LocationRule = x.Rule
                                                                                                                                                    })
                                                                                                                                           .ToArray(),
                                                                                                               Version = a.location.Version,
                                                                                                               CreationType = a.location.CreationType
                                                                                                           })
                                            .OrderBy(l => l.StockLocationName);

            // The sorted in-memory sequence is exposed as IQueryable, so anything a caller adds to
            // it runs in memory as well.
            return locationsWithAssignments.AsQueryable();
        }
    }
}
