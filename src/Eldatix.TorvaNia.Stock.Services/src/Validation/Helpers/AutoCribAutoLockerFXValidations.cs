/*
 * Validates AutoCrib AutoLockerFX storage devices and their modules before add or update, and lets
 * any other manufacturer through with Ok. The device overload requires an IP address. The module
 * overload requires the module to be controlled and its address to parse as an integer from 1 to
 * 126. Each failure is logged and returned as a Critical result with its own error key, and the
 * checks run in the order written, so the first failure wins.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class AutoCribAutoLockerFXValidations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StorageDevice storageDevice,
            Operation operation,
            StockEventSource log)
        {
            if (storageDevice.Manufacturer != "AutoCribAutoLockerFX")
                return Ok();

            if (String.IsNullOrWhiteSpace(storageDevice.IPAddress))
            {
                log.IPAddressIsMissingOnLocationControlledStorageDevice(storageDevice);
                return Critical("IPAddressIsMissingOnLocationControlledStorageDevice");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StorageDevice storageDevice, 
            StorageModule storageModule,
            Operation operation,
            StockEventSource log)
        {
            if (storageDevice.Manufacturer != "AutoCribAutoLockerFX")
                return Ok();

            // Control is checked before the address, so an uncontrolled module that also has a bad
            // address reports only CannotHaveNonControlledModule.
            if (!storageModule.IsControlled)
            {
                log.CannotHaveNonControlledModule(operation.ToString(), storageModule.ToString(), "AutoCrib AutoLockerFX");
                return Critical("CannotHaveNonControlledModule");
            }

            // AC AL FX: The address must be between 1 and 126
            if (!int.TryParse(storageModule.Address, out int address) || address < 1 || address > 126)
            {
                log.InvalidStorageModuleAddress(operation.ToString(), storageModule.Address, "AutoCrib AutoLockerFX");
                return Critical("InvalidAutocribLockerFXStorageModuleAddress");
            }

            return Ok();
        }
    }
}
