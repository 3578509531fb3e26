/*
 * Validates daily-use stock locations. One entry point decides from the settings record whether
 * recycle locations may be listed. The add-or-update override checks that the storage device
 * exists and that a coil machine location does not handle recycling. It then checks that the name
 * is unique within its scope and, for devices that are not vending machines, that the target
 * module is controlled. Only when all of these pass does it defer to the base validation. Failures
 * are logged through the daily-use event source or StockLog and return a critical result.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class DailyUseStockLocationValidationService : StockEntityValidationService<DailyUseStockLocation>,
        IDailyUseStockLocationValidationService
    {
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly IDailyUseStorageModuleService _dailyUseStorageModuleService;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly DailyUseEventSource _eventSource;

        public DailyUseStockLocationValidationService(IDailyUseStockLocationRepository repository,
            IDailyUseStockLocationService dailyUseStockLocationService,
            IDailyUseStorageModuleService dailyUseStorageModuleService, IReadOnlySettingsService settingsService,
            IStorageDeviceRepository storageDeviceRepository,
            DailyUseEventSource log) : base(repository, log.Log)
        {
            _dailyUseStockLocationService = dailyUseStockLocationService;
            _dailyUseStorageModuleService = dailyUseStorageModuleService;
            _settingsService = settingsService;
            _storageDeviceRepository = storageDeviceRepository;
            _eventSource = log;
        }

        /// <summary>
        /// Recycle locations may be listed only when the installation settings allow durable items.
        /// </summary>
        public EntityValidationResult ValidateBeforeGetLocationsForRecycle(string deviceId)
        {
            // Single requires exactly one settings record and throws if there are none or several.
            var settingsView = _settingsService.Get().Single();

            if (!settingsView.AreDurableItemsAllowed)
            {
                StockLog.RecycleIsNotAllowedByCurrentInstallationType();
                return Critical("RecycleIsNotAllowedByCurrentInstallationType");
            }

            return Ok();
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(DailyUseStockLocation entity, Operation operation)
        {
            // The device is loaded first because its type decides which of the following rules
            // apply.
            var existingDevice = _storageDeviceRepository.Get(entity.StorageDeviceId);
            if (existingDevice == null)
            {
                _eventSource.CannotFindStorageDeviceForStockLocation(entity, operation);
                return Critical("StockLocationWithoutStorageDevice");
            }
            // A coil machine location that handles recycling is rejected whatever its name.
            if (existingDevice.DeviceType == DeviceType.CoilMachine && entity.HandlingRecycle)
            {
                StockLog.CoilStorageDevicesCannotHandleServiceOrRecycling(operation.ToString());
                return Critical("CoilStorageDevicesCannotHandleRecycleOrService");
            }
            // The uniqueness scope depends on the device type. On a vending machine a name must be
            // unique across the whole storage device; otherwise it only has to be unique within
            // its storage module. For example, two "A1" locations in different modules clash on a
            // vending machine but not elsewhere. Excluding the entity's own Id lets an update keep
            // its current name.
            var existingLocation = existingDevice.DeviceType == DeviceType.VendingMachine
                ? _dailyUseStockLocationService.GetEntitiesViews(null)
                                               .FirstOrDefault(x => x.Name == entity.Name &&
                                                                    x.Id != entity.Id &&
                                                                    x.StorageDeviceId == entity.StorageDeviceId)
                : _dailyUseStockLocationService.GetEntitiesViews(null)
                                               .FirstOrDefault(x => x.Name == entity.Name &&
                                                                    x.Id != entity.Id &&
                                                                    x.StorageModuleId == entity.StorageModuleId);

            if (existingLocation != null)
            {
                _eventSource.NonUniqueNamesAreDisallowed(existingLocation, entity, operation);
                return Critical("HasNonUniqueName");
            }

            // For devices that are not vending machines, the target module must be found among the
            // views and be controlled. A missing module and an uncontrolled one both end in the
            // same result.
            if (existingDevice.DeviceType != DeviceType.VendingMachine)
            {
                var moduleIsControlled = _dailyUseStorageModuleService.GetEntitiesViews(null)
                                                                      .FirstOrDefault(x => x.Id == entity.StorageModuleId && x.IsControlled);

                if (moduleIsControlled == null)
                {
                    _eventSource.CannotAddLocationToStorageModule(operation, entity, existingDevice.Id);
                    return Critical("CannotAddLocationToNonControlledModule");
                }
            }
            // The base checks run only after every location-specific rule has passed.
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }
    }
}
