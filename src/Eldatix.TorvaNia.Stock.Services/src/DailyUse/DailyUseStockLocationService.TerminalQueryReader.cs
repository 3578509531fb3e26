/*
 * Builds display views of daily-use stock locations by reading every stored row, grouping rows
 * that share an Id and reducing each group to one current row plus an edit version. It then loads
 * the storage devices and storage modules those current rows point to and left-joins them in to
 * form a composite display name. Deleted locations are dropped before the views are built.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseStockLocationService : StockLocationEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseStockLocation>, IDailyUseStockLocationService
    {
        /// <summary>
        /// The returned sequence is a deferred LINQ query, so the grouping, joins and projection
        /// run only when the caller enumerates it.
        /// </summary>
        public IEnumerable<StockLocationView> GetAll(TerminalInfo terminalInfo = null)
        {
            var query = new DailyUseStockLocationQuery();

            var stockLocations = this
                .Query(query)
                .Distinct()
                .ToLookup(location => location.Id);

            // For each Id, Current is the row with the highest OrderVersion, ties going to the
            // higher Type; for rows (OrderVersion 2, Type 0) and (OrderVersion 2, Type 1), the
            // Type 1 row wins. EditVersion comes from the first Type 1 row, or from the group's
            // first row when none has Type 1.
            var latest = from groupped in stockLocations
                         select new
                         {
                             Current = groupped.OrderByDescending(location => location.OrderVersion).ThenByDescending(location => location.Type).FirstOrDefault(),
                             EditVersion = (groupped.FirstOrDefault(location => location.Type == 1) ?? groupped.FirstOrDefault()).Version
                         };

            // Device ids are gathered from every current row, including deleted ones, so one query
            // loads all devices needed.
            var storageDeviceQuery = new StorageDeviceQuery { Ids = latest.Select(x => x.Current.StorageDeviceId).ToArray() };

            var allStorageDevices = this.storageDeviceService.Query(storageDeviceQuery).ToList();

            // Rows without a module are skipped here so the id array holds no nulls.
            var storageModuleQuery = new StorageModuleQuery { Ids = latest.Where(x => x.Current.StorageModuleId != null).Select(x => x.Current.StorageModuleId).ToArray() };

            var allStorageModules = this.storageModuleService.Query(storageModuleQuery).ToList();

            // Both joins are left joins, so a location whose device or module is not found still
            // yields a view with that part null.
            var result = from stockLocation in latest.Where(location => !location.Current.IsDeleted)
                         join storageDevice in allStorageDevices on stockLocation.Current.StorageDeviceId equals storageDevice.Id into storageDevices
                         from storageDevice in storageDevices.DefaultIfEmpty()
                         join storageModule in allStorageModules on stockLocation.Current.StorageModuleId equals storageModule.Id into storageModules
                         from storageModule in storageModules.DefaultIfEmpty()
                         select new StockLocationView
                         {
                             Id = stockLocation.Current.Id,
                             Version = stockLocation.EditVersion,
                             Name = stockLocation.Current.Name,
                             HandlingRecycle = stockLocation.Current.HandlingRecycle,
                             IsThrough = stockLocation.Current.IsThrough,
                             CreationType = stockLocation.Current.CreationType,
                             X = stockLocation.Current.X,
                             Y = stockLocation.Current.Y,
                             Z = stockLocation.Current.Z,
                             Dimension = stockLocation.Current.Dimension,
                             Scale = stockLocation.Current.Scale,
                             Offset = stockLocation.Current.Offset,
                             StorageDeviceId = stockLocation.Current.StorageDeviceId,
                             StorageModuleId = stockLocation.Current.StorageModuleId,
                             DisplayName = (storageDevice?.Name ?? "") + (storageModule != null ? "-" + storageModule.Name : "") + "-" + stockLocation.Current.Name
                         };
            return result;
        }
    }
}
