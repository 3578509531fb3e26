/*
 * Decides whether an entity may be added or deleted, given the status of its device and storage
 * device. The object overload reduces both to (Id, Status) tuples and delegates to the tuple
 * overload, which holds the rules. A missing device always fails. A device that is locked
 * according to IsOfLockedDevice passes. Otherwise a storage device is required and its status must
 * satisfy IsOfEditableStorageDevice.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class LockedValidationServiceHelper : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidationForAddDeleteEntityOnUnlockedDevice(Operation operation, Device device, StorageDevice storageDevice,
            string entityId, string entityName, StockEventSource stockLog)
        {
            // A device whose DeviceInformation is null becomes a null tuple, so it fails as
            // "EntityWithoutDeviceAssigned" just like a missing device.
            return ValidationForAddDeleteEntityOnUnlockedDevice(operation, device?.DeviceInformation == null ? null : (device.Id, device.DeviceInformation.Status),
                storageDevice == null ? null : (storageDevice.Id, storageDevice.Status), entityId, entityName, stockLog);
        }

        public static EntityValidationResult ValidationForAddDeleteEntityOnUnlockedDevice(Operation operation, (string Id, DeviceStatus Status)? device,
           (string Id, StorageDeviceStatus Status)? storageDevice,
            string entityId, string entityName, StockEventSource stockLog)
        {
            if (device == null)
            {
                stockLog.CannotFindDeviceForEntity(entityId, entityName, operation);
                return Critical("EntityWithoutDeviceAssigned");
            }

            // When the device is not locked, a storage device is required; when it is locked, this
            // check and the next are both skipped and the result is Ok().
            if (!(device?.Status).IsOfLockedDevice() && storageDevice == null)
            {
                stockLog.CannotPerformChangesWithinNotLockedDevice(operation.ToString(), entityName, device?.Id);
                return Critical("CannotPerformChangesWithinNotLockedDevice");
            }

            // The storage device is known to be non-null here, so this rejects an unlocked device
            // whose storage device status is not editable.
            if (!(device?.Status).IsOfLockedDevice() && !(storageDevice?.Status).IsOfEditableStorageDevice())
            {
                stockLog.CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice(operation.ToString(), entityName, device?.Id, storageDevice?.Id);
                return Critical("CannotPerformChangesWithinNotLockedDeviceOnNonEditableStorageDevice");
            }

            return Ok();
        }
    }
}
