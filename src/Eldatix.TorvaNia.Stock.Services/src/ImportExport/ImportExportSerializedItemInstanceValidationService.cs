/*
 * Validates serialized item instances coming through import before they are added, updated or
 * deleted. Each entry point runs its checks in a fixed order and returns the first critical
 * result. The checks are the shared rules from the base validation service, a locked-device check
 * on the old and new storage device, and a check that the item is assigned to the named device and
 * stock location. Updates may only move an instance between locations; any change to serial
 * number, item, status or deletion flag is rejected. Adds are also rejected for instances given
 * the InService status.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportSerializedItemInstanceValidationService : SerializedItemInstanceValidationService, IImportExportSerializedItemInstanceValidationService
    {
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IStorageModuleRepository _storageModuleRepository;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly ICustomFieldRepository _customFieldRepository;

        public ImportExportSerializedItemInstanceValidationService(
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IStorageDeviceRepository storageDeviceRepository,
            IStorageModuleRepository storageModuleRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            ISerializedItemInstanceRepository repository,
            IItemRepository itemRepository,
            IStockLocationRepository stockLocationRepository,
            ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository,
            StockEventSource log)
            : base(repository, itemRepository, stockLocationRepository, customFieldRepository, customFieldListItemRepository, log)
        {
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _storageDeviceRepository = storageDeviceRepository;
            _storageModuleRepository = storageModuleRepository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _customFieldRepository = customFieldRepository;
        }

        /// <summary>
        /// The base checks run before the device and assignment lookups, and the InService check
        /// runs last, so a row that breaks several rules reports only the first.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(ImportExportSerializedItemInstance entity)
        {
            var entityValidationResult = Validate(entity, Operation.Add);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            entityValidationResult = base.ValidateBeforeAdd(entity);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            // With no original instance, only the target location's device is checked.
            entityValidationResult = ValidateLockedDevice(null, entity, Operation.Add);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            entityValidationResult = ValidateAssignment(entity);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            // An imported instance may be added with no status or with any status other than
            // InService.
            if (entity.InstanceStatus.HasValue && entity.InstanceStatus.Value == SerializedInstanceStatus.InService)
            {
                StockLog.CannotAddInstanceInServiceState(Thread.CurrentPrincipal.GetCustomerId(), entity.ToString());
                return EntityValidationServiceBase.Critical("CannotAddInstanceInServiceState");
            }

            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportSerializedItemInstance entity)
        {
            var entityValidationResult = Validate(entity, Operation.Update);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            entityValidationResult = base.ValidateBeforeUpdate(id, entity);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            // First throws if no instance has this id; the base update validation has already run
            // by this point.
            var instance = Repository.Get().Where(x => x.Id == id).First();
            // A row that differs from the stored instance in serial number, item, status or
            // deletion flag is rejected as a whole and logged with both versions.
            if (instance.SerialNumber != entity.SerialNumber ||
                instance.ItemId != entity.ItemId ||
                instance.InstanceStatus != entity.InstanceStatus ||
                instance.IsDeleted != entity.IsDeleted)
            {
                StockLog.CannotUpdateSerializedItemDuringImport(Thread.CurrentPrincipal.GetCustomerId(), instance.ToString(), entity.ToString());
                return EntityValidationServiceBase.Critical("UpdateOfSerializedInstanceIsNotAllowed");
            }

            // The locked-device and assignment checks run only when the location changes, so rows
            // that re-import an unchanged location skip those lookups.
            if (instance.StockLocationId != entity.StockLocationId)
            {
                entityValidationResult = ValidateLockedDevice(instance, entity, Operation.Update);
                if (entityValidationResult.IsCritical)
                {
                    return entityValidationResult;
                }

                entityValidationResult = ValidateAssignment(entity);
                if (entityValidationResult.IsCritical)
                {
                    return entityValidationResult;
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        private EntityValidationResult Validate(ImportExportSerializedItemInstance entity, Operation operation)
        {
            return EntityValidationServiceBase.Ok();
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // The delete is refused when the instance sits on a device that the locked-device
            // helper rejects; only otherwise is the base delete validation reached.
            var entity = Repository.Get().Where(x => x.Id == id).First();
            var entityValidationResult = ValidateLockedDevice(entity, entity.Id, Operation.Delete);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Checks the device reached through the instance's location and storage device; an
        /// instance with no location, or a chain that ends early, passes.
        /// </summary>
        private EntityValidationResult ValidateLockedDevice(SerializedItemInstance entity, string id, Operation operation)
        {
            var device = entity?.Location?.StorageDevice?.Device;
            if (device != null)
            {
                var entityValidationResult = LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(operation, device, entity.Location.StorageDevice, id, nameof(SerializedItemInstance), StockLog);
                if (entityValidationResult.IsCritical)
                {
                    return entityValidationResult;
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Checks both ends of a move: first the device of the original location, then the device
        /// of the target location. The target is skipped when it is the same device as the
        /// original, so a move within one device is checked once. For Add the original is null, so
        /// only the target is checked.
        /// </summary>
        private EntityValidationResult ValidateLockedDevice(SerializedItemInstance originalEntity, ImportExportSerializedItemInstance entity, Operation operation)
        {
            var originalDevice = originalEntity?.Location?.StorageDevice?.Device;
            var entityValidationResult = ValidateLockedDevice(originalEntity, entity.Id, operation);
            if (entityValidationResult.IsCritical)
            {
                return entityValidationResult;
            }

            // A null or empty StockLocationId means there is no target location and no second
            // check.
            var stockLocation = string.IsNullOrEmpty(entity.StockLocationId) ? null : _stockLocationRepository.Get(entity.StockLocationId);
            var device = stockLocation?.StorageDevice?.Device;
            if (device != null && device != originalDevice)
            {
                entityValidationResult = LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(operation, device, stockLocation.StorageDevice, entity.Id, nameof(SerializedItemInstance), StockLog);
                if (entityValidationResult.IsCritical)
                {
                    return entityValidationResult;
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Either of two conditions makes the result critical. When device and storage device names
        /// are given, the item must be assigned to the device they resolve to. When a
        /// StockLocationId is set, the item must be assigned to that location.
        /// </summary>
        private EntityValidationResult ValidateAssignment(ImportExportSerializedItemInstance entity)
        {
            var assignmentError = false;
            if (!string.IsNullOrEmpty(entity.StorageDeviceName) && !string.IsNullOrEmpty(entity.DeviceName))
            {
                // Without a module the device is found through the storage device and device
                // names; with one, through the module, storage device and device names together.
                if (string.IsNullOrEmpty(entity.StorageModuleName))
                {
                    var storageDevice = _storageDeviceRepository.Get().Where(x => x.Name == entity.StorageDeviceName && x.Device.Name == entity.DeviceName).FirstOrDefault();
                    // When no storage device matches, deviceId is null and the assignment lookup
                    // is made with that null id.
                    var deviceId = storageDevice?.Device.Id;
                    assignmentError = _itemDeviceAssignmentRepository.Get().Where(x => x.ItemId == entity.ItemId && x.DeviceId == deviceId).FirstOrDefault() == null;
                }
                else
                {
                    var storageModule = _storageModuleRepository.Get().Where(x => x.Name == entity.StorageModuleName && x.StorageDevice.Name == entity.StorageDeviceName && x.StorageDevice.Device.Name == entity.DeviceName).FirstOrDefault();
                    var deviceId = storageModule?.StorageDevice.Device.Id;
                    assignmentError = _itemDeviceAssignmentRepository.Get().Where(x => x.ItemId == entity.ItemId && x.DeviceId == deviceId).FirstOrDefault() == null;
                }
            }

            // A null StockLocationId skips this check, leaving the name-based device check as the
            // only one.
            var stockLocationError = entity.StockLocationId != null && _itemLocationAssignmentRepository.Get().Where(x => x.ItemId == entity.ItemId && x.LocationId == entity.StockLocationId).FirstOrDefault() == null;
            if (assignmentError || stockLocationError)
            {
                StockLog.ItemLocationAssignmentDoesNotExist(Operation.Update.ToString(), entity?.ToString());
                return EntityValidationServiceBase.Critical("ItemLocationAssignmentDoesNotExist");
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}
