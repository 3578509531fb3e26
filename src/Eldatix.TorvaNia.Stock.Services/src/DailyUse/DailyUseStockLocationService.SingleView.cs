/*
 * Builds one daily-use stock location view by merging the stored location with any edited copy
 * that has the same id, then keeping whichever row has the newer version. GetView reads both
 * sources and picks the current row and the version to edit against. It then looks up the storage
 * device name and the optional module name to compose a display name. It returns null when no row
 * exists or when the winning row is marked deleted.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using System;
using System.Linq;
using ModelDailyUse = Eldatix.TorvaNia.Stock.DailyUse;
using ModelLookups = Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseStockLocationService
        : StockLocationEntityService<ModelDailyUse.DailyUseStockLocation>, global::Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.IDailyUseStockLocationService
    {
        /// <summary>
        /// The returned Version is the edited copy's own Version whenever one exists, even when the
        /// stored row's data is what gets shown.
        /// </summary>
        public global::Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views.StockLocationView GetView(string id)
        {
            // Stored rows are tagged Type 0 and ordered by their own Version; AsEnumerable moves
            // the later merge into memory.
            var storedLocations = _stockLocationRepository.Get().Where(x => x.Id == id)
                .Select(stockLocation => new
                {
                    stockLocation.Id,
                    stockLocation.Version,
                    Type = 0,
                    OrderVersion = stockLocation.Version,
                    stockLocation.IsDeleted,
                    stockLocation.Name,
                    stockLocation.HandlingRecycle,
                    stockLocation.X,
                    stockLocation.Y,
                    stockLocation.Z,
                    stockLocation.Dimension,
                    stockLocation.Scale,
                    stockLocation.Offset,
                    stockLocation.StorageDeviceId,
                    stockLocation.StorageModuleId,
                    stockLocation.Status,
                    stockLocation.IsThrough,
                    stockLocation.CreationType
                })
                .AsEnumerable();

            // Edited rows are tagged Type 1 and ordered by LinkedEntityVersion instead of their
            // own Version, so they compare against the stored Version.
            var editedLocations = Repository.Get().Where(x => x.Id == id)
                .Select(stockLocation => new
                {
                    stockLocation.Id,
                    stockLocation.Version,
                    Type = 1,
                    OrderVersion = stockLocation.LinkedEntityVersion,
                    stockLocation.IsDeleted,
                    stockLocation.Name,
                    stockLocation.HandlingRecycle,
                    stockLocation.X,
                    stockLocation.Y,
                    stockLocation.Z,
                    stockLocation.Dimension,
                    stockLocation.Scale,
                    stockLocation.Offset,
                    stockLocation.StorageDeviceId,
                    stockLocation.StorageModuleId,
                    stockLocation.Status,
                    stockLocation.IsThrough,
                    stockLocation.CreationType
                })
                .AsEnumerable();

            // For example, a stored Version of 5 and an edited LinkedEntityVersion of 5 tie, so
            // the higher Type picks the edited row, while a stored Version of 6 against 5 picks
            // the stored row. EditVersion falls back to the first row only when no edited row
            // exists. Both queries filter on one id, so at most one group reaches SingleOrDefault.
            var found = editedLocations.Concat(storedLocations)
                .GroupBy(location => location.Id)
                .Select(groupped => new
                {
                    Current = groupped.OrderByDescending(location => location.OrderVersion)
                        .ThenByDescending(location => location.Type)
                        .FirstOrDefault(),
                    EditVersion = (groupped.FirstOrDefault(location => location.Type == 1)
                        ?? groupped.FirstOrDefault()).Version
                })
                .Where(location => !location.Current.IsDeleted)
                .SingleOrDefault();

            if (found == null)
            {
                return null;
            }

            // Single throws if no storage device matches the current row's StorageDeviceId.
            var storageDeviceName = _storageDeviceRepository.Get().Where(x => x.Id == found.Current.StorageDeviceId).Select(x => new { x.Name }).Single();

            // The module name is only looked up when the location has a StorageModuleId; otherwise
            // it stays null and is left out of the display name.
            var storageModuleName = found.Current.StorageModuleId != null
                ? new { Name = _storageModuleService.GetStorageModuleName(found.Current.StorageModuleId) }
                : null;

            // DisplayName joins the device, optional module and location names with hyphens:
            // device D1, module M2 and location L3 give D1-M2-L3, or D1-L3 without a module.
            var obj = new global::Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views.StockLocationView()
            {
                Id = found.Current.Id,
                Version = found.EditVersion,
                Name = found.Current.Name,
                HandlingRecycle = found.Current.HandlingRecycle,
                IsThrough = found.Current.IsThrough,
                CreationType = found.Current.CreationType,
                Status = found.Current.Status,
                X = found.Current.X,
                Y = found.Current.Y,
                Z = found.Current.Z,
                Dimension = found.Current.Dimension,
                Scale = found.Current.Scale,
                Offset = found.Current.Offset,
                StorageDeviceId = found.Current.StorageDeviceId,
                StorageModuleId = found.Current.StorageModuleId,
                DisplayName = $"{storageDeviceName?.Name}{(storageModuleName != null ? $"-{storageModuleName.Name}" : "")}-{found.Current.Name}"
            };

            return obj;
        }
    }
}
