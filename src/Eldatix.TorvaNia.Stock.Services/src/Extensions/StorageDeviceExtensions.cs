/*
 * Storage device checks: only an Active status is editable, and one manufacturer gets manual
 * inventory added to its capabilities.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    internal static class StorageDeviceExtensions
    {
        public static bool IsEditable(this StorageDevice storageDevice)
        {
            // A null device yields a null status and so counts as not editable.
            return (storageDevice?.Status).IsOfEditableStorageDevice();
        }

        public static bool IsOfEditableStorageDevice(this StorageDeviceStatus? status)
        {
            return status == StorageDeviceStatus.Active;
        }

        public static bool IsManufacturer(this StorageDevice storageDevice, params string[] manufacturers)
        {
            return manufacturers != null
                    && manufacturers.Contains(storageDevice?.Manufacturer);
        }

        public static StorageDeviceCapability InventoryCapabilities(this StorageDevice storageDevice)
        {
            if (!storageDevice.IsManufacturer("MphAvc100"))
            {
                return storageDevice.Capabilities;
            }

            // Bitwise OR keeps every existing capability flag and adds ManualInventory.
            return storageDevice.Capabilities | StorageDeviceCapability.ManualInventory;
        }
    }
}
