/*
 * Builds read-only views of storage devices, their modules and their stock locations for daily
 * use. Device lists are projected straight from the repository as queryables. GetConfiguration
 * joins a device's modules with its stock locations and rescales location geometry for one
 * manufacturer first. PreviewConfiguration reads a configuration file from disk and picks a parser
 * by the device's manufacturer; each parser turns the file's drawers into module views.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using System.IO;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class StorageDeviceViewService : IStorageDeviceViewService
    {
        private readonly IStorageDeviceRepository _repository;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IDailyUseStorageModuleService _storageModuleService;

        public StorageDeviceViewService(
            IStorageDeviceRepository repository,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseStorageModuleService storageModuleService)
        {
            _repository = repository;
            _stockLocationService = stockLocationService;
            _storageModuleService = storageModuleService;
        }

        /// <summary>
        /// A null deviceId returns every device. A missing port or box number becomes 0, and the
        /// value is narrowed to short. The result is a query, so it runs only when the caller
        /// enumerates it.
        /// </summary>
        public IQueryable<StorageDeviceView> GetStorageDevicesView(string deviceId)
        {
            return _repository.Get()
                .Where(x => deviceId == null || x.DeviceId == deviceId)
                .Select(x => new StorageDeviceView
                {
                    Id = x.Id,
                    Name = x.Name,
                    DeviceId = x.DeviceId,
                    CommunicationPort = x.CommunicationPort != null ? (short)x.CommunicationPort.Value : (short)0,
                    IPAddress = x.IPAddress,
                    SerialNumber = x.SerialNumber,
                    DeviceType = x.DeviceType,
                    Manufacturer = x.Manufacturer,
                    BoxNumber = x.BoxNumber.HasValue ? (short)x.BoxNumber.Value : (short)0,
                    Capabilities = (long)x.Capabilities
                });
        }

        public IQueryable<StorageDeviceView> GetUninitializedStorageDeviceViews(string deviceId)
        {
            // A storage device counts as initialized once any stock location view for deviceId
            // names it. The set is built right away, and the query returns the devices whose Id is
            // not in it.
            var initializedStorageDevices = new HashSet<string>(_stockLocationService.GetEntitiesViews(deviceId).Select(x => x.StorageDeviceId).Distinct());

            return _repository.Get()
                .Where(x => !initializedStorageDevices.Contains(x.Id))
                .Select(x => new StorageDeviceView
                {
                    Id = x.Id,
                    DeviceId = x.DeviceId,
                    Name = x.Name,
                    CommunicationPort = x.CommunicationPort != null ? (short)x.CommunicationPort.Value : (short)0,
                    IPAddress = x.IPAddress,
                    SerialNumber = x.SerialNumber,
                    DeviceType = x.DeviceType,
                    Manufacturer = x.Manufacturer,
                    BoxNumber = x.BoxNumber.HasValue ? (short)x.BoxNumber.Value : (short)0,
                    Capabilities = (long)x.Capabilities
                });
        }

        public IEnumerable<StorageModuleInfoView> GetConfiguration(string deviceId, string storageDeviceId, string[] storageModuleIds)
        {
            // First throws if no storage device has this Id.
            var storageDevice = _repository.Get().Where(x => x.Id == storageDeviceId).Select(x => new { x.Manufacturer, x.TrayDimensions }).First();
            // A null storageModuleIds keeps all of the device's modules. Otherwise only the listed
            // ids are kept.
            var modules = _storageModuleService.GetEntitiesViews(deviceId, storageDeviceId).Where(x => storageModuleIds == null || storageModuleIds.Contains(x.Id)).Select(x => new { x.Id, x.Address, x.IsControlled }).ToArray();

            var locations = new List<StockLocationView>();
            // With no id list, all of the device's locations are loaded in one call. With a list,
            // each id is queried on its own, so a repeated id adds its locations again.
            if (storageModuleIds == null)
            {
                locations.AddRange(_stockLocationService.GetEntitiesViews(deviceId, storageDeviceId, null).ToArray());
            }
            else
            {
                foreach (var moduleId in storageModuleIds)
                {
                    locations.AddRange(_stockLocationService.GetEntitiesViews(deviceId, storageDeviceId, moduleId).ToArray());
                }
            }

            // This changes the location views in place. The projection below reads the scaled
            // values.
            ScaleStockLocations(locations, storageDevice.TrayDimensions, storageDevice.Manufacturer);

            // The projection is lazy, so it runs when the result is enumerated. StockLocations is
            // filled only for GalritoCompact devices and is null for every other manufacturer.
            return modules.Select(x => new StorageModuleInfoView()
            {
                Id = x.Address,
                Address = x.Address,
                IsControlled = x.IsControlled,
                LocationsCount = GetLocationsCount(locations.ToArray(), x.Id),
                StockLocations = storageDevice.Manufacturer != "GalritoCompact" ? null : locations.Where(l => l.StorageModuleId == x.Id).Select(l => new StockLocationInfoView()
                {
                    Id = l.Id,
                    Name = l.Name,
                    X = l.X,
                    Y = l.Y,
                    SizeX = l.Dimension?.X,
                    SizeY = l.Dimension?.Y
                }).ToList()
            });
        }

        /// <summary>
        /// Rewrites X, Y and Dimension of each location in place, using that location's own offset
        /// and scale against the tray's upper bound.
        /// </summary>
        private void ScaleStockLocations(List<StockLocationView> locations, RangeInt trayDimensions, string manufacturer)
        {
            // A null offset counts as 0 and a null scale counts as 1. Such locations are left
            // untouched.
            bool IsScalingDefault(StockLocationOffset offset, StockLocationScale scale)
            {
                return (offset?.X ?? 0) == 0 && (offset?.Y ?? 0) == 0 && (scale?.X ?? 1.0) == 1.0 && (scale?.Y ?? 1.0) == 1.0;
            }

            if (manufacturer != "GalritoCompact")
            {
                return;
            }

            // Y is mirrored against trayDimensions.To, so scaling needs a complete range.
            if (trayDimensions == null || trayDimensions.From == null || trayDimensions.To == null)
            {
                return;
            }

            foreach (var location in locations)
            {
                if (!IsScalingDefault(location.Offset, location.Scale))
                { 
                    int xOffset = location.Offset?.X ?? 0;
                    int yOffset = location.Offset?.Y ?? 0;
                    double xScale = location.Scale?.X ?? 1.0;
                    double yScale = location.Scale?.Y ?? 1.0;

                    // X is scaled from the origin, then shifted. Example: X=10, scale 1.5, offset
                    // 2 gives 2 + round(15) = 17.
                    location.X = xOffset + (int)Math.Round(location.X.Value * xScale, MidpointRounding.AwayFromZero);
                    // Y is scaled as a distance down from the tray's upper edge. Example: To=100,
                    // Y=40, yScale 0.5, yOffset 5 gives yNew = round(30) = 30, so Y becomes 100 -
                    // 5 - 30 = 65.
                    int yNew = (int)Math.Round((trayDimensions.To.Value - location.Y.Value) * yScale, MidpointRounding.AwayFromZero);
                    location.Y = trayDimensions.To - yOffset - yNew;

                    // Sizes are scaled but never offset.
                    if (location.Dimension?.X != null)
                    {
                        location.Dimension.X = (int)Math.Round(location.Dimension.X.Value * xScale, MidpointRounding.AwayFromZero);
                    }
                    if (location.Dimension?.Y != null)
                    {
                        location.Dimension.Y = (int)Math.Round(location.Dimension.Y.Value * yScale, MidpointRounding.AwayFromZero);
                    }
                }
            }
        }

        /// <summary>
        /// The device's manufacturer chooses the file format. Any manufacturer not handled here
        /// gives an empty preview.
        /// </summary>
        public IEnumerable<StorageModuleInfoView> PreviewConfiguration(string storageDeviceId, string configurationFile)
        {
            // A blank path returns before the repository is queried.
            if (string.IsNullOrWhiteSpace(configurationFile))
            {
                return Enumerable.Empty<StorageModuleInfoView>();
            }

            // First throws if the storage device does not exist.
            var storageDevice = _repository.Get().Where(x => x.Id == storageDeviceId).Select(x => new { x.DeviceId, x.BoxNumber, x.Manufacturer }).First();
            if (storageDevice.Manufacturer == "Lista2023")
            {
                return ParseLista2023Configuration(storageDevice.DeviceId, storageDeviceId, configurationFile);
            }
            else if (storageDevice.Manufacturer == "SignifiToolbox")
            {
                // A missing box number is passed as cabinet 0.
                return ParseSignifiToolboxConfiguration(storageDevice.BoxNumber.GetValueOrDefault(), configurationFile);
            }
            else if (storageDevice.Manufacturer == "AhnoSmartLock" || storageDevice.Manufacturer == "AhnoToolAssembly")
            {
                return ParseAhnoSmartLockConfiguration(storageDevice.BoxNumber.GetValueOrDefault(), configurationFile);
            }

            return Enumerable.Empty<StorageModuleInfoView>();
        }

        private IEnumerable<StorageModuleInfoView> ParseLista2023Configuration(string deviceId, string storageDeviceId, string configFile)
        {
            // The whole file is read as text, and file errors propagate to the caller.
            var drawers = Lista2023Drawer.Deserialize(File.ReadAllText(configFile));

            // Maps each module's numeric Address to its Id. int.Parse throws on a non-numeric
            // address, and ToDictionary throws on a repeated one.
            var moduleAddresses = _storageModuleService.GetEntitiesViews(deviceId, storageDeviceId).Select(x => new { x.Id, x.Address }).ToDictionary(x => int.Parse(x.Address), y => y.Id);

            var locations = _stockLocationService.GetEntitiesViews(deviceId, storageDeviceId, null).ToArray();

            // Drawer ids are zero-padded to two digits, so 3 becomes "03". A controlled drawer
            // whose address matches a known module reports its existing locations. Any other
            // drawer reports the file's compartment count.
            return drawers.Select(x => new StorageModuleInfoView()
            {
                Id = string.Format("{0:00}", x.Id),
                Name = string.Format("{0:00}", x.Id),
                Address = string.Format("{0:00}", x.Id),
                HasStockLocations = x.Compartments > 0,
                IsControlled = x.IsControlled,
                LocationsCount = x.IsControlled && moduleAddresses.ContainsKey((int)x.Id) ? GetLocationsCount(locations, moduleAddresses[(int)x.Id]) : x.Compartments
            });
        }

        private IEnumerable<StorageModuleInfoView> ParseSignifiToolboxConfiguration(int cabinetId, string configFile)
        {
            var drawers = SignifiToolboxConfiguration.Deserialize(File.ReadAllText(configFile)).Drawers;
            // Keeps the valid drawers of this cabinet only. A drawer with no compartments but a
            // row and column grid is treated as controlled with one location. Example: 0
            // compartments, 2 rows and 3 columns gives controlled with count 1; 4 compartments
            // gives not controlled with count 4.
            return drawers.Where(x => x.CabinetId == (short)cabinetId && x.IsValid).Select(x => new StorageModuleInfoView
            {
                Id = string.Format("{0:00}", x.Position),
                Name = string.Format("{0:00}", x.Position),
                Address = string.Format("{0:00}", x.Position),
                HasStockLocations = (x.TotalCompartments > 0) || (x.TotalCompartments == 0 && x.Rows > 0 && x.Columns > 0),
                IsControlled = (x.TotalCompartments == 0 && x.Rows > 0 && x.Columns > 0),
                LocationsCount = (x.TotalCompartments != 0 || x.Rows <= 0 || x.Columns <= 0) ? x.TotalCompartments : 1
            });
        }

        private IEnumerable<StorageModuleInfoView> ParseAhnoSmartLockConfiguration(int cabinetId, string configFile)
        {
            var drawers = AhnoSmartLockConfiguration.Deserialize(File.ReadAllText(configFile)).Drawers;
            // Each latch counts as one location. Null latches give HasStockLocations false,
            // because a lifted comparison with null is false, and a count of 0.
            return drawers.Where(x => x.CabinetId == (short)cabinetId).Select(x => new StorageModuleInfoView
            {
                Id = string.Format("{0:00}", x.Position),
                Name = string.Format("{0:00}", x.Position),
                Address = string.Format("{0:00}", x.Position),
                HasStockLocations = x.Latches?.Length > 0,
                IsControlled = false,
                LocationsCount = x.Latches?.Length ?? 0
            });
        }

        /// <summary>
        /// A linear scan per module, so the total cost grows with modules times locations.
        /// </summary>
        private int GetLocationsCount(StockLocationView[] locations, string storageModuleId)
        {
            return locations.Where(x => x.StorageModuleId == storageModuleId).Count();
        }
    }
}
