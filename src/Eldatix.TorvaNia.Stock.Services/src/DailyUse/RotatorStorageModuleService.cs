/*
 * Builds rotator storage module views for a device from daily-use storage module and stock
 * location data. Get returns one module by id, or null when none matches. GetList builds views for
 * every module of a storage device and adds a used position count derived from location heights.
 * Both set a fixed position height of 25.4 and take blocked positions from a static address table.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class RotatorStorageModuleService : IRotatorStorageModuleService
    {
        private readonly IDailyUseStorageModuleService _storageModuleService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        /// <summary>
        /// Static table shared by all instances that maps a module address to its blocked position
        /// count; only address "103" is listed, with 5.
        /// </summary>
        private static Dictionary<string, int> BlockedModules = new Dictionary<string, int>() { { "103", 5 } };

        public RotatorStorageModuleService(IDailyUseStorageModuleService storageModuleService, IDailyUseStockLocationService stockLocationService)
        {
            _storageModuleService = storageModuleService;
            _stockLocationService = stockLocationService;
        }

        public RotatorStorageModuleView Get(string storageModuleId, string deviceId)
        {
            // Loads every module view for the device and filters by id in memory.
            var storageModule = _storageModuleService.GetEntitiesViews(deviceId).Where(x => x.Id == storageModuleId).FirstOrDefault();
            RotatorStorageModuleView rotatorStorageModuleView = null;

            if (storageModule != null)
            {
                rotatorStorageModuleView = new RotatorStorageModuleView()
                {
                    Id = storageModule.Id,
                    Name = storageModule.Name,
                    ConnectedModuleId = storageModule.ConnectedModuleId,
                    PositionHeight = 25.4M,
                    BlockedPositionCount = GetModuleBlockedPositionsCountByAddress(storageModule.Address)
                };
            }

            return rotatorStorageModuleView;
        }

        /// <summary>
        /// Returns null rather than zero for unlisted addresses: "103" gives 5, any other address
        /// gives null.
        /// </summary>
        private int? GetModuleBlockedPositionsCountByAddress(string address)
        {
            if (!BlockedModules.ContainsKey(address))
            {
                return null;
            }

            return BlockedModules[address];
        }

        public IEnumerable<RotatorStorageModuleView> GetList(string storageDeviceId, string deviceId)
        {
            // Materialized once so that each module's filter below reuses this array.
            var locations = _stockLocationService.GetEntitiesViews(deviceId).Where(x => x.StorageDeviceId == storageDeviceId).Select(l => new { Id = l.Id, Y = l.Dimension.Y, StorageModuleId = l.StorageModuleId }).ToArray();

            var modules = _storageModuleService.GetEntitiesViews(deviceId, storageDeviceId)
                .ToArray()
                .Select(storageModule => new RotatorStorageModuleView()
                {
                    Id = storageModule.Id,
                    Name = storageModule.Name,
                    ConnectedModuleId = storageModule.ConnectedModuleId,
                    PositionHeight = 25.4M,
                    BlockedPositionCount = GetModuleBlockedPositionsCountByAddress(storageModule.Address),
                    UsedPositionCount = RotatorStorageLocationService.ConvertMMToPositions(locations.Where(c => c.StorageModuleId == storageModule.Id).Sum(l => l.Y.Value)),
                });

            // The Select is deferred, so views are built each time the caller enumerates the
            // result.
            return modules;
        }
    }
}
