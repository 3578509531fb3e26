/*
 * Builds the stock location views for one device, or for every device when deviceId is null, by
 * merging two location sources: rows from _stockLocationRepository, tagged Type 0 and versioned by
 * Version, and rows from this service's Repository, tagged Type 1 and versioned by
 * LinkedEntityVersion. Both sources are limited to locations on the loaded storage devices and, if
 * given, to locationId. The combined rows are grouped by Id, and one winning row per location is
 * chosen. Deleted winners are dropped, and the rest are joined in memory with the storage device
 * and module dictionaries to produce each StockLocationView.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System.Linq;

    using global::Eldatix.TorvaNia.Stock;
    using global::Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using global::Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

    /// <summary>
    ///     Entity service for DailyUseStockLocation.
    /// </summary>
    public partial class DailyUseStockLocationService : StockLocationEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseStockLocation>, Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.IDailyUseStockLocationService
    {

        /// <summary>
        /// The get entities included views.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        /// <param name="locationId">
        /// The location id.
        /// </param>
        /// <returns>
        /// The <see cref="IQueryable"/>.
        /// </returns>
        public IQueryable<StockLocationView> GetEntitiesIncludedViews(string deviceId, string locationId)
        {
            // query storage module list
            var storageModuleQueryable = this._storageModuleService.GetEntitiesViews(deviceId);
            // query storage device list

            var storageDeviceListQuery = this.StorageDeviceRepository.Get();
            // When deviceId is null no device filter is applied, so every storage device is loaded
            // and every location on any device qualifies.
            if (deviceId != null)
            {
                storageDeviceListQuery = storageDeviceListQuery.Where(x => x.DeviceId == deviceId);
            }

            // Loading the modules and devices into dictionaries keyed by Id lets the later lookups
            // happen in memory, once per location. ToDictionary throws if two rows share an Id.
            var allStorageModules = storageModuleQueryable.ToDictionary(x => x.Id);
            var allStorageDevices = storageDeviceListQuery.ToDictionary(x => x.Id);
            // Only locations whose StorageDeviceId is in this array survive either query, so if no
            // device matches, the result is empty.
            var storageDeviceIds = allStorageDevices.Keys.ToArray();
            // Local rows are tagged Type 0, and their own Version serves as the ordering version.
            var stockLocationQueryable = from stockLocation in this._stockLocationRepository.Get()
                        where (locationId == null || stockLocation.Id == locationId) && storageDeviceIds.Contains(stockLocation.StorageDeviceId)
                        select
                            new
                                {
                                    // Both projections declare the same member names, types and
                                    // order, so C# treats them as one anonymous type. That is what
                                    // lets the two sequences be concatenated below, and adding or
                                    // renaming a member in only one projection breaks the Concat.
                                    stockLocation.Id,
                                    stockLocation.Version,
                                    Type = 0,
                                    OrderVersion = stockLocation.Version,
                                    stockLocation.IsDeleted,
                                    stockLocation.Name,
                                    HandlingRecycle = stockLocation.HandlingRecycle,
                                    Status = stockLocation.Status,
                                    stockLocation.IsThrough,
                                    X = stockLocation.X,
                                    Y = stockLocation.Y,
                                    stockLocation.Z,
                                    Dimension = stockLocation.Dimension,
                                    Scale = stockLocation.Scale,
                                    Offset = stockLocation.Offset,
                                    stockLocation.StorageDeviceId,
                                    StorageModuleId = stockLocation.StorageModuleId,
                                    stockLocation.CreationType
                                };

            // The concatenation and grouping below run in memory over the enumerated rows rather
            // than as a single query spanning both sources.
            var localStockLocation = stockLocationQueryable.AsEnumerable();

            // Rows from this service's Repository are tagged Type 1 and ordered by
            // LinkedEntityVersion rather than by their own Version.
            var queryable = from stockLocation in this.Repository.Get()
                        where (locationId == null || stockLocation.Id == locationId) && storageDeviceIds.Contains(stockLocation.StorageDeviceId)
                        select
                            new
                                {
                                    // Version here is kept separately from OrderVersion because it
                                    // becomes the view's Version when this row exists.
                                    stockLocation.Id,
                                    stockLocation.Version,
                                    Type = 1,
                                    OrderVersion = stockLocation.LinkedEntityVersion,
                                    stockLocation.IsDeleted,
                                    stockLocation.Name,
                                    HandlingRecycle = stockLocation.HandlingRecycle,
                                    Status = stockLocation.Status,
                                    stockLocation.IsThrough,
                                    X = stockLocation.X,
                                    Y = stockLocation.Y,
                                    stockLocation.Z,
                                    Dimension = stockLocation.Dimension,
                                    Scale = stockLocation.Scale,
                                    Offset = stockLocation.Offset,
                                    stockLocation.StorageDeviceId,
                                    StorageModuleId = stockLocation.StorageModuleId,
                                    stockLocation.CreationType
                                };

            // Per Id, Current is the row with the highest OrderVersion, and ties go to Type 1. For
            // example, a local row with Version 5 and a Repository row with Version 2 and
            // LinkedEntityVersion 5 tie at 5, so the Repository row wins and EditVersion is 2. If
            // only the local row exists, EditVersion is its Version. A location is dropped when
            // its Current row is deleted, even if the other row is not. DisplayName joins the
            // device, module and location names with "-": device D1, module M2 and location L3
            // give "D1-M2-L3", and with no device or module the result is "-L3". AsQueryable wraps
            // an in-memory sequence, so any operators callers add run in memory.
            return
                queryable.AsEnumerable().Concat(localStockLocation).GroupBy(location => location.Id).Select(
                    group =>
                    new
                        {
                            Current = group.OrderByDescending(location => location.OrderVersion).ThenByDescending(location => location.Type).FirstOrDefault(),
                            EditVersion = (group.FirstOrDefault(location => location.Type == 1) ?? group.FirstOrDefault()).Version
                        }).
                    Where(
                        location =>
                        !location.Current.IsDeleted).Select(
                            location =>
                            new
                                {
                                    location, storageDevice = allStorageDevices.ContainsKey(location.Current.StorageDeviceId) ? allStorageDevices[location.Current.StorageDeviceId] : null
                                }).Select(
                                    a =>
                                    new
                                        {
                                            a,
                                            storageModule =
                                            a.location.Current.StorageModuleId != null && allStorageModules.ContainsKey(a.location.Current.StorageModuleId)
                                                ? allStorageModules[a.location.Current.StorageModuleId]
                                                : null
                                        }).Select(
                                            a =>
                                            new StockLocationView
                                                {
                                                    Id = a.a.location.Current.Id,
                                                    Version = a.a.location.EditVersion,
                                                    Name = a.a.location.Current.Name,
                                                    HandlingRecycle = a.a.location.Current.HandlingRecycle,
                                                    Status = a.a.location.Current.Status,
                                                    IsThrough = a.a.location.Current.IsThrough,
                                                    CreationType = a.a.location.Current.CreationType,
                                                    X = a.a.location.Current.X,
                                                    Y = a.a.location.Current.Y,
                                                    Z = a.a.location.Current.Z,
                                                    Dimension = a.a.location.Current.Dimension,
                                                    Scale = a.a.location.Current.Scale,
                                                    Offset = a.a.location.Current.Offset,
                                                    StorageDeviceId = a.a.location.Current.StorageDeviceId,
                                                    StorageModuleId = a.a.location.Current.StorageModuleId,
                                                    StorageDevice = a.a.storageDevice,
                                                    StorageModule = a.storageModule,
                                                    DisplayName = (a.a.storageDevice != null ? a.a.storageDevice.Name : string.Empty) + (a.storageModule != null ? "-" + a.storageModule.Name : string.Empty) + "-" + a.a.location.Current.Name
                                                }).AsQueryable();
        }
    }
}
