/*
 * Manages daily-use stock locations on top of a generic stock location entity service. Add is the
 * central write path: it can fill in a missing id, dimension, scale, offset, linked version and
 * name, then updates the stored entity when its id already exists or adds it otherwise. Update and
 * AddOrUpdate both pass through Add. Delete sets IsDeleted and writes the entity back, building it
 * from a view when no stored row exists. GetLocationsForRecycle picks one recycling location of a
 * device and projects it into a view.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Infrastructure.Data;
using DailyUseStockLocation = Eldatix.TorvaNia.Stock.DailyUse.DailyUseStockLocation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseStockLocationService : StockLocationEntityService<DailyUseStockLocation>, IDailyUseStockLocationService
    {
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IStorageModuleRepository _storageModuleRepository;
        private readonly IDailyUseStorageModuleService _storageModuleService;
        public DailyUseStockLocationService(IDailyUseStockLocationRepository repository, IStockLocationRepository stockLocationRepository, IStorageDeviceRepository storageDeviceRepository, IStorageModuleRepository storageModuleRepository, IDailyUseStorageModuleService storageModuleService, ObjectCopier copier)
            : base(repository, storageDeviceRepository, storageModuleRepository, copier)
        {
            _stockLocationRepository = stockLocationRepository;
            _storageDeviceRepository = storageDeviceRepository;
            _storageModuleRepository = storageModuleRepository;
            _storageModuleService = storageModuleService;
        }

        /// <summary>
        /// used for recycling functionality
        /// </summary>
        public LocationForRecycleView GetLocationsForRecycle(string deviceId)
        {
            LocationForRecycleView location = null;
            // This takes the first enabled location that handles recycling and is not on an
            // RFID-only device. It returns null when none matches.
            var stockLocation = GetEntitiesIncludedViews(deviceId).FirstOrDefault(sl => sl.StorageDevice.DeviceType != Lookups.DeviceType.RfidOnly && sl.HandlingRecycle && sl.Status == Lookups.StockLocationStatus.Enabled);
            if (stockLocation != null)
            {
                location = new LocationForRecycleView();
                location.IsOpenStorageDevice = stockLocation.StorageDevice.DeviceType == Lookups.DeviceType.OpenStorage;
                // The device capabilities are copied as their numeric value.
                location.Capabilities = (long)stockLocation.StorageDevice.Capabilities;
                location.LocationId = stockLocation.Id;
                location.LocationName = stockLocation.DisplayName;
                location.LocationPosition = new Dimension
                {
                    Z = stockLocation.Z,
                    X = stockLocation.X,
                    Y = stockLocation.Y
                };
                location.LocationDimension = stockLocation.Dimension;
                // A location without a storage module gets a null module name and module order 1.
                location.StorageModuleName = stockLocation.StorageModule?.Name;
                location.StorageModuleOrder = stockLocation.StorageModule?.Order ?? 1;
                location.StorageDeviceId = stockLocation.StorageDevice.Id;
                location.StorageDeviceName = stockLocation.StorageDevice.Name;
                location.StorageDeviceManufacturer = stockLocation.StorageDevice.Manufacturer;
            }

            return location;
        }

        /// <summary>
        /// Fills defaults on the given item in place and returns that same instance. The existing
        /// location must match device, module and id together. SingleOrDefault throws if more than
        /// one row matches.
        /// </summary>
        protected DailyUseStockLocation UpdateEntityProperties(DailyUseStockLocation item)
        {
            var stockLocation = _stockLocationRepository.Get().SingleOrDefault(location => location.StorageDeviceId == item.StorageDeviceId && location.StorageModuleId == item.StorageModuleId && location.Id == item.Id);
            if (string.IsNullOrEmpty(item.Id))
                item.Id = stockLocation?.Id ?? Guid.NewGuid().ToString();
            item.Dimension = item.Dimension ?? new Dimension();
            item.Scale = item.Scale ?? new StockLocationScale();
            item.Offset = item.Offset ?? new StockLocationOffset();
            // Records the matched location's Version, or 0 when there is no match.
            item.LinkedEntityVersion = stockLocation?.Version ?? 0;
            if (string.IsNullOrEmpty(item.Name))
            {
                var storageDevice = StorageDeviceRepository.Get(item.StorageDeviceId);
                var module = GetStorageModule(item.StorageModuleId);
                // With a module, the name joins the module's first dimension at Y and second
                // dimension at Z with a hyphen. Without one, it joins the device's three
                // dimensions at X, Y and Z.
                item.Name = module != null ? GetDimensionName(module.FirstDimension, item.Y) + "-" + GetDimensionName(module.SecondDimension, item.Z) :
                    GetDimensionName(storageDevice.FirstDimension, item.X) + "-" + GetDimensionName(storageDevice.SecondDimension, item.Y) + "-" + GetDimensionName(storageDevice.ThirdDimension, item.Z);
            }
            return item;
        }
        protected override IStorageModule GetStorageModule(string storageModuleId)
        {
            // Searches every module view, since null is passed, and returns null when no id
            // matches.
            return _storageModuleService.GetEntitiesViews(null).Where(x => x.Id == storageModuleId).FirstOrDefault();
        }

        public override void Add(DailyUseStockLocation item)
        {
            AddInternal(item, true);
        }
        /// <summary>
        /// With updateProperties false the item is stored exactly as given. An id already in the
        /// repository turns the add into an update, so Add also works as an upsert.
        /// </summary>
        public void AddInternal(DailyUseStockLocation item, bool updateProperties)
        {
            var foundItem = updateProperties ? UpdateEntityProperties(item) : item;
            if (Repository.Get(foundItem.Id) != null)
            {
                foundItem.Version = null;
                base.Update(foundItem, foundItem.Id);
            }
            else
            {
                base.Add(foundItem);
            }
        }

        public override bool Update(DailyUseStockLocation item, string id)
        {
            // The target is chosen by item.Id rather than the id argument. The result is true
            // whenever Add returns without throwing.
            return AddOrUpdate(item) != null;
        }

        /// <summary>
        /// Deletion is soft: the row is kept and marked IsDeleted.
        /// </summary>
        public override bool Delete(string id)
        {
            var foundItem = Repository.Get(id);
            if (foundItem != null)
            {
                foundItem.IsDeleted = true;
                // Defaults and the linked version are refreshed before the flagged entity is
                // written back.
                return base.Update(UpdateEntityProperties(foundItem), id);
            }
            else
            {
                // Locations known only as views are looked up here. SingleOrDefault throws on
                // duplicate ids.
                var foundView = GetEntitiesViews(null).SingleOrDefault(x => x.Id == id);
                if (foundView != null)
                {
                    // The entity is not in the repository, so it goes through Add and is stored as
                    // a new row that is already marked deleted.
                    var entity = Transform(foundView);
                    entity.IsDeleted = true;
                    AddOrUpdate(entity);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the instance it was given, which Add may have filled with an id, a name and
        /// defaults.
        /// </summary>
        public DailyUseStockLocation AddOrUpdate(DailyUseStockLocation entity)
        {
            Add(entity);
            return entity;
        }

        public IQueryable<StockLocationView> GetEntitiesIncludedViews(string deviceId)
        {
            return GetEntitiesIncludedViews(deviceId, null);
        }
    }
}
