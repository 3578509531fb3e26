/*
 * Checks whether a storage device can be configured from the content of a configuration file. It
 * loads the device by id, then rejects a missing device, a manufacturer outside the Lantario
 * family, or empty content. Each rejection is logged and returned as a critical result. The checks
 * run in that order, so only the first failure is reported.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public abstract class DeviceConfigurationValidationService : EntityValidationServiceBase, IDeviceConfigurationValidationService
    {
        protected readonly IStorageDeviceRepository StorageDeviceRepository;
        protected readonly StockEventSource Log;

        protected DeviceConfigurationValidationService(IStorageDeviceRepository storageDeviceRepository, StockEventSource log)
        {
            StorageDeviceRepository = storageDeviceRepository;
            Log = log;
        }

        /// <summary>
        /// Virtual, so subclasses can extend it. Only the length of content is examined: an empty
        /// array fails, while a one-element array passes whatever that element holds.
        /// </summary>
        public virtual EntityValidationResult Validate(string storageDeviceId, string[] content)
        {
            var storageDevice = StorageDeviceRepository.Get(storageDeviceId);

            if (storageDevice == null)
            {
                Log.InvalidEntityId(storageDeviceId);
                return Critical(TorvaNia.AdminPortal.Resources.StockResources.NonExistentStorageDevice);
            }

            // Only a device found by the lookup above reaches this check.
            if (!StorageDeviceType.IsLantarioFamily(storageDevice.Manufacturer))
            {
                Log.StorageDeviceCannotBeInitializedUsingLantarioConfigurationFile($"{storageDevice}");
                return Critical(
                    TorvaNia.AdminPortal.Resources.InventoriesResources.
                        OnlyLantarioCanBeConfiguredUsingConfigurationFile);
            }

            if (content.Length < 1)
            {
                Log.InvalidFormatOfLantarioConfigurationFileForStorageDevice($"{storageDevice}");
                return Critical(TorvaNia.AdminPortal.Resources.StockResources.InvalidFormatOfLantarioConfigurationFile);
            }

            return Ok();
        }
    }
}
