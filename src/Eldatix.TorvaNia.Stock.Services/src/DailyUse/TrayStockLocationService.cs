/*
 * Manages the tray stock locations of one storage module through the daily-use location and
 * assignment services. GetForModule reads assignment views and links each tray to its base
 * location. CleanTrayModuleLocations reconciles an edited tray layout with the stored locations,
 * deleting dropped ones and setting statuses on incoming child locations. UpdateTrayLocationNames
 * numbers locations per level and suffixes children after their base. TransformToEntity builds the
 * entity that AddOrUpdate stores, and assignments are always removed before a location is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class TrayStockLocationService : LocationAssignmentsServiceBase, ITrayStockLocationService
    {
        private readonly IDailyUseStockLocationService _locationService;
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;

        public TrayStockLocationService(IDailyUseStockLocationService locationService,
            IDailyUseItemLocationAssignmentService locationAssignmentService,
          IWithdrawService withdrawService)
            : base(locationAssignmentService, withdrawService)
        {
            _locationService = locationService;
            _locationAssignmentService = locationAssignmentService;
        }

        public IQueryable<ItemAssignmentTrayStockLocationView> GetForModule(string deviceId, string storageDeviceId, string storageModuleId)
        {
            // The views are materialized so that each tray can be compared with the whole filtered
            // set when its base location is looked up.
            var trays = _locationAssignmentService.GetItemAssignmentStockLocationViews(deviceId)
                .Where(x => x.StorageDeviceId == storageDeviceId && x.StorageModuleId == storageModuleId).ToArray();

            var objectCopier = new ObjectCopier(true);
            var locationsViews = new List<ItemAssignmentTrayStockLocationView>();
            foreach (var tray in trays)
            {
                var locationsView = new ItemAssignmentTrayStockLocationView();
                objectCopier.CopyProperties(tray, locationsView);
                // StockLocationName mirrors the copied Name, so it must be set after
                // CopyProperties.
                locationsView.StockLocationName = locationsView.Name;
                locationsView.BaseLocationId = TrayStockLocationHelper.FindBaseLocation(tray, trays);
                locationsViews.Add(locationsView);
            }

            return locationsViews.AsQueryable();
        }

        public void AddOrUpdate(TrayStockLocationView entity, string deviceId)
        {
            // Conversion gives a blank Id a new GUID, written back into the view, before the
            // entity goes to Add.
            _locationService.Add(TransformToEntity(entity));
        }

        public void DeleteAll(string deviceId, string storageModuleId)
        {
            // ToArray snapshots the module's locations before any delete runs, so deletions do not
            // disturb the loop.
            foreach (var location in _locationService.GetEntitiesViews(deviceId, null, storageModuleId).ToArray())
            {
                RemoveStockLocationAssignments(new[] { location }, deviceId);
                _locationService.Delete(location.Id);
            }
        }

        public void CleanTrayModuleLocations(TrayStockLocationView[] trayLocations, string deviceId)
        {
            // Returns on both null and empty input: a null array makes the left side null, which
            // ?? turns into true.
            if (!trayLocations?.Any() ?? true) return;

            // The first entry's module stands for the whole array, so all entries are expected to
            // share one module.
            var trayModuleLocation = trayLocations.FirstOrDefault();
            var originalModuleLocations =
                _locationService.GetEntitiesViews(deviceId, null, trayModuleLocation.StorageModuleId).ToArray();
            var deletedLocations = new List<TrayStockLocationView>();

            foreach (var location in originalModuleLocations)
            {
                var trayLocation = trayLocations.FirstOrDefault(x =>
                    x.StorageDeviceId == location.StorageDeviceId && x.StorageModuleId == location.StorageModuleId &&
                    x.Id == location.Id);

                // A stored location with no incoming match by device, module and Id was dropped
                // from the layout; its position and size are kept for the second pass, then its
                // assignments and the location itself are deleted.
                if (trayLocation == null)
                {
                    deletedLocations.Add(new TrayStockLocationView
                    {
                        X = location.X,
                        Y = location.Y,
                        Z = location.Z,
                        Dimension = location.Dimension
                    });
                    RemoveStockLocationAssignments(new[] { location }, deviceId);
                    _locationService.Delete(location.Id);
                    continue;
                }

                // A child location that now has children of its own keeps its stored record but
                // loses its item assignments.
                if (trayLocation != null && trayLocation.CreationType == LocationCreationType.Child && TrayStockLocationHelper.HasChildLocations(trayLocation, trayLocations))
                {
                    RemoveStockLocationAssignments(new[] { location }, deviceId);
                }
            }

            // Only incoming child locations get a Status here; other creation types keep theirs.
            // The array's objects are changed in place, so the caller sees the result.
            foreach (var trayLocation in trayLocations)
            {
                if (trayLocation.CreationType != LocationCreationType.Child)
                {
                    continue;
                }

                if (TrayStockLocationHelper.HasChildLocations(trayLocation, trayLocations))
                {
                    trayLocation.Status = StockLocationStatus.Deleted;
                    continue;
                }

                if (deletedLocations.Any(x => TrayStockLocationHelper.IsLocationImmersed(trayLocation, x)))
                {
                    trayLocation.Status = StockLocationStatus.Recreated;
                    continue;
                }

                var originalLocation = originalModuleLocations.FirstOrDefault(
                    x => x.StorageDeviceId == trayLocation.StorageDeviceId && x.StorageModuleId == trayLocation.StorageModuleId &&
                         x.Id == trayLocation.Id);

                // A child with no stored record keeps its incoming Status.
                if (originalLocation != null)
                {
                    trayLocation.Status = originalLocation.Status;
                }
            }
        }

        /// <summary>
        /// Identifies a location by position and footprint rather than Id, leaving out Dimension.Z;
        /// Dimension must be set. Example: X=1, Y=2, Z=null and a 3x4 footprint give "1-2--3-4",
        /// since a null Z formats as empty.
        /// </summary>
        private string LocationKey(TrayStockLocationView location)
        {
            return $"{location.X}-{location.Y}-{location.Z}-{location.Dimension.X}-{location.Dimension.Y}";
        }

        public void UpdateTrayLocationNames(TrayStockLocationView[] trayLocations)
        {
            // A null Z counts as its own level; level prefixes are used only when more than one
            // level exists.
            bool multipleLevelsExist = trayLocations.GroupBy(x => x.Z).Count() > 1;

            var baseLocationIDs = new Dictionary<string, string>();
            // Maps each location's key to its base's key; when two locations share a key only the
            // first mapping is kept.
            foreach (var trayLocation in trayLocations)
            {
                var baseLocation = TrayStockLocationHelper.FindBaseLocation(trayLocation, trayLocations);
                if (baseLocation != null)
                {
                    if (!baseLocationIDs.ContainsKey(LocationKey(trayLocation)))
                        baseLocationIDs.Add(LocationKey(trayLocation), LocationKey(baseLocation));
                }
            }

            // First pass names only locations without a base, with one counter per Z (null mapped
            // to -1) starting at 1. Levels 0 and 1 give "0-1", "0-2", "1-1"; a single level gives
            // "1", "2"; a null Z gets no prefix.
            var NameRootIndexDictionary = new Dictionary<int, int>();
            foreach (TrayStockLocationView trayLocation in trayLocations
                .OrderBy(x => x.StorageModuleId)
                .ThenBy(x => x.Y - x.Dimension.Y)
                .ThenBy(x => x.X)) // Order by lower 
            {
                if (!baseLocationIDs.ContainsKey(LocationKey(trayLocation)))
                {
                    string Root = multipleLevelsExist ?
                        (trayLocation.Z != null ? String.Format("{0}-", trayLocation.Z) : null) :
                        null;

                    if (!NameRootIndexDictionary.ContainsKey(trayLocation.Z ?? -1))
                        NameRootIndexDictionary[trayLocation.Z ?? -1] = 1;

                    trayLocation.Name = String.Format("{0}{1}", Root, NameRootIndexDictionary[trayLocation.Z ?? -1]++);
                }
            }

            // Second pass names each location with a base as the base's current Name plus a
            // per-base counter, so base "2" with two children yields "2-1" and "2-2".
            var AppendixLocationIndedDictionary = new Dictionary<string,int>();
            foreach (TrayStockLocationView trayLocation in trayLocations
                .OrderBy(x => x.StorageModuleId)
                .ThenBy(x => x.Y - x.Dimension.Y)
                .ThenBy(x => x.X)) // Order by lower 
            {
                var key = LocationKey(trayLocation);
                if (baseLocationIDs.ContainsKey(key))
                {
                    var baseLocationView = trayLocations.First(x => LocationKey(x) == baseLocationIDs[key]);
                    var baseLocationId = LocationKey(baseLocationView);

                    if (!AppendixLocationIndedDictionary.ContainsKey(baseLocationId))
                        AppendixLocationIndedDictionary.Add(baseLocationId, 1);

                    trayLocation.Name = String.Format("{0}-{1}", baseLocationView.Name, AppendixLocationIndedDictionary[baseLocationId]++);
                }
            }
        }

        public DailyUseStockLocation TransformToEntity(TrayStockLocationView view)
        {
            // The new GUID is stored on the view itself, so the caller's view and the entity share
            // the Id.
            if (string.IsNullOrWhiteSpace(view.Id))
            {
                view.Id = Guid.NewGuid().ToString();
            }
            var dailyUsestockLocation = new DailyUseStockLocation();
            dailyUsestockLocation.Id = view.Id;
            dailyUsestockLocation.Name = view.Name;
            dailyUsestockLocation.StorageDeviceId = view.StorageDeviceId;
            dailyUsestockLocation.StorageModuleId = view.StorageModuleId;
            // Null Dimension, Scale and Offset become fresh instances, IsThrough is always false
            // and a null Status becomes the enum's default value.
            dailyUsestockLocation.Dimension = view.Dimension ?? new Dimension();
            dailyUsestockLocation.Scale = view.Scale ?? new StockLocationScale();
            dailyUsestockLocation.Offset = view.Offset ?? new StockLocationOffset();
            dailyUsestockLocation.X = view.X;
            dailyUsestockLocation.Y = view.Y;
            dailyUsestockLocation.Z = view.Z;
            dailyUsestockLocation.IsThrough = false;
            dailyUsestockLocation.CreationType = view.CreationType;
            dailyUsestockLocation.Status = view.Status.GetValueOrDefault();

            return dailyUsestockLocation;
        }
    }
}
