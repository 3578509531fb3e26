/*
 * Builds tray storage module views for one storage device of a device by joining module entities,
 * the storage device's tray dimensions and grid size, and the item assignment stock locations on
 * that storage device. GetViews loads these three sources into arrays, maps each module to a view
 * with location counts and a creation type, then sets each view's tray coverage from the module's
 * stock locations. Coverage is computed per tray level (Z) and averaged over the module's second
 * dimension.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class TrayStorageModuleService : ITrayStorageModuleService
    {
        private readonly IDailyUseStockLocationService _locationService;
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IDailyUseStorageModuleService _storageModuleService;

        public TrayStorageModuleService(
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            IDailyUseStockLocationService stockLocationService,
            IStorageDeviceRepository storageDeviceRepository,
            IDailyUseStorageModuleService storageModuleService
        )
        {
            _locationService = stockLocationService;
            _locationAssignmentService = itemLocationAssignmentService;
            _storageDeviceRepository = storageDeviceRepository;
            _storageModuleService = storageModuleService;
        }

        public IQueryable<TrayStorageModuleView> GetViews(string deviceId, string storageDeviceId)
        {
            var locationViews = _locationAssignmentService
                .GetItemAssignmentStockLocationViews(deviceId)
                .Where(x => x.StorageDeviceId == storageDeviceId)
                .ToArray();

            // First throws if no storage device has this id; Width comes from TrayDimensions.From
            // and Height from TrayDimensions.To.
            var storageDevice = _storageDeviceRepository
                .Get()
                .Where(x => x.Id == storageDeviceId)
                .Select(x => new
                {
                    x.Id,
                    Width = x.TrayDimensions.From,
                    Height = x.TrayDimensions.To,
                    GridFielSize = x.TrayGridSize
                })
                .First();

            // ToArray runs the module query before the Select, so the mapping, including the
            // counts over locationViews and GetModuleType, runs in memory.
            var arr = _storageModuleService
                .GetEntitiesViews(deviceId, storageDeviceId)
                .ToArray()
                .Select(m => new TrayStorageModuleView
                {
                    Id = m.Id,
                    Name = m.Name,
                    Address = m.Address,
                    Description = m.Description,
                    Order = m.Order,
                    TrayHeight = storageDevice.Height.GetValueOrDefault(),
                    TrayWidth = storageDevice.Width.GetValueOrDefault(),
                    TrayFieldHeight = (int) storageDevice.GridFielSize,
                    TrayFieldWidth = (int) storageDevice.GridFielSize,
                    LocationCount = locationViews.Count(x => x.StorageModuleId == m.Id),
                    LocationOccupied = locationViews.Count(x => x.StorageModuleId == m.Id && x.ItemsAssigned > 0),
                    FirstDimension = m.FirstDimension,
                    SecondDimension = m.SecondDimension,
                    StorageDeviceId = m.StorageDeviceId,
                    IsControlled = m.IsControlled,
                    ConnectedModuleId = m.ConnectedModuleId,
                    DefaultStockLocationDimension = m.DefaultStockLocationDimension,
                    Version = m.Version,
                    Type = GetModuleType(locationViews, m.Id),
                })
                .ToArray();

            var allRespectiveLocation = _locationService.GetEntitiesViews(deviceId, storageDeviceId, null)
                .ToArray();

            // Coverage is written onto the already mapped view objects, so the returned array
            // carries it.
            foreach (var module in arr)
            {
                var moduleLocations = allRespectiveLocation.Where(x =>
                    x.StorageModuleId == module.Id);
                CalculateCoverageForModule(module, moduleLocations);
            }

            return arr.AsQueryable();
        }

        /// <summary>
        /// Returns User when the module has no locations in the views or any of its locations is
        /// user-created; Auto only when it has locations and all of them are Auto.
        /// </summary>
        private LocationCreationType GetModuleType(
            ItemAssignmentStockLocationView[] locationViews, string moduleId)
        {
            if (locationViews == null || locationViews.All(v => v.StorageModuleId != moduleId))
            {
                return LocationCreationType.User;
            }

            if (locationViews.Any(v =>
                v.StorageModuleId == moduleId && v.CreationType == LocationCreationType.User))
            {
                return LocationCreationType.User;
            }

            return LocationCreationType.Auto;
        }

        private void CalculateCoverageForModule(
            TrayStorageModuleView moduleView, 
            System.Collections.Generic.IEnumerable<StockLocationView> moduleLocations)
        {
            if (moduleLocations == null || moduleLocations.Any() == false)
            {
                moduleView.TrayCoverage = 0;
                return;
            }

            var trayCovarages = new System.Collections.Generic.List<int>();
            // Each Z value is one tray level, and the level's type is taken from its first
            // location only; an Auto level counts as fully covered (100).
            foreach (var trayLocations in moduleLocations.GroupBy(x => x.Z))
            {

                if (trayLocations.First().CreationType == LocationCreationType.Auto)
                {
                    trayCovarages.Add(100);
                }
                else
                {
                    // Covered area is the summed X×Y of the base locations returned by
                    // TrayStockLocationHelper; for example 2637 on a 100×50 tray gives 52.74,
                    // rounded to 53, and a midpoint such as 52.5 rounds to even (52).
                    var coveredArea = TrayStockLocationHelper.GetBaseLocations(trayLocations)
                        .Sum(x => x.Dimension.X * x.Dimension.Y).GetValueOrDefault();
                    var trayArea = moduleView.TrayWidth * moduleView.TrayHeight;

                    trayCovarages.Add(coveredArea == 0 || trayArea == 0
                        ? 0
                        : (int)Math.Round(((decimal)coveredArea / trayArea) * 100, 0));
                }
            }

            // The summed level percentages are divided with integer division by int.Parse of
            // SecondDimension.To; levels 100 and 53 with To "3" give 153/3 = 51. A non-numeric To
            // throws FormatException.
            moduleView.TrayCoverage =
                trayCovarages.Sum() == 0 ? 0 : trayCovarages.Sum() / int.Parse(moduleView.SecondDimension.To);
        }
    }
}
