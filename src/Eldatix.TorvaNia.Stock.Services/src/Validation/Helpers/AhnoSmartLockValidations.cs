/*
 * Checks storage devices, their modules and stock locations from the two Ahno manufacturers before
 * they are added or updated, and returns Ok for any other manufacturer. Each overload checks one
 * level: the device's box number and whether its pairing with a communication port is unique among
 * the parent device's storage devices, then the module's address and dimension limits, then the
 * location's X position. Each failed check writes an event through the given log, using the
 * current principal's customer id or the module, and returns a Critical result with an error key,
 * so the first failing rule decides the result.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class AhnoSmartLockValidations : EntityValidationServiceBase
    {
        /// <summary>
        /// Shared upper bound for a module's second dimension and for a location's X, so both allow
        /// at most 20 positions.
        /// </summary>
        private const int MaxLocationsCount = 20;

        /// <summary>
        /// Checks that the box number is present, lies in 0 to 31, and is not already used on the
        /// same communication port by another storage device of the parent device.
        /// </summary>
        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StorageDevice storageDevice,
            Device device,
            Operation operation,
            StockEventSource log)
        {
            if (storageDevice.Manufacturer != "AhnoSmartLock" && storageDevice.Manufacturer != "AhnoToolAssembly")
                return EntityValidationServiceBase.Ok();

            if (storageDevice?.BoxNumber == null)
            {
                log.MissingValueInAhnoSmartLockStorageDevice(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), "BoxNumber");
                return EntityValidationServiceBase.Critical("InvalidAhnoCabinetId");
            }

            // Both ends are inclusive, so 0 and 31 pass and 32 fails.
            if (storageDevice.BoxNumber < 0 || storageDevice.BoxNumber > 31)
            {
                log.InvalidValueInAhnoSmartLockStorageDevice(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), $"BoxNumber: '{storageDevice.BoxNumber}'");
                return EntityValidationServiceBase.Critical("InvalidAhnoCabinetId");
            }

            // Entries with the device's own Id are skipped so an update does not clash with the
            // stored copy of itself; box 3 fails only if a different device also has box 3 on the
            // same port.
            if (device.StorageDevices != null &&
                device.StorageDevices.Any(x => x.Id != storageDevice.Id && x.BoxNumber == storageDevice.BoxNumber && x.CommunicationPort == storageDevice.CommunicationPort))
            {
                log.InvalidValueInAhnoSmartLockStorageDevice(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), $"CommunicationPort: '{storageDevice.CommunicationPort}' + BoxNumber: '{storageDevice.BoxNumber}'");
                return EntityValidationServiceBase.Critical("AhnoCommuncationPortAndCabinetIdExists");
            }

            return EntityValidationServiceBase.Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StorageDevice storageDevice,
            StorageModule storageModule,
            Operation operation,
            StockEventSource log)
        {
            if (storageDevice.Manufacturer != "AhnoSmartLock" && storageDevice.Manufacturer != "AhnoToolAssembly")
                return EntityValidationServiceBase.Ok();

            // A failed parse leaves address at 0, which the range check below rejects, so a
            // non-numeric address counts as invalid.
            Int16.TryParse(storageModule.Address, out short address);

            // Accepted addresses run from 1 to 16, but uniqueness compares the raw Address strings
            // of the other modules, so "01" and "1" are not treated as equal.
            if (address < 1 || address > 16 || storageDevice.StorageModules.Any(x => x.Id != storageModule.Id && x.Address == storageModule.Address))
            {
                log.InvalidValueInAhnoSmartLockStorageModule(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), $"Address: {address}");
                return EntityValidationServiceBase.Critical("InvalidAhnoDrawerAddress");
            }

            // Only a numeric To above 1 is rejected, so empty or non-numeric values pass this
            // check.
            if (!string.IsNullOrWhiteSpace(storageModule.FirstDimension?.To) &&
                int.TryParse(storageModule.FirstDimension.To, out var length) && length > 1)
            {
                log.StorageModuleWithInvalidDimension(storageModule, storageModule.FirstDimension, operation);
                return EntityValidationServiceBase.Critical("InvalidDimensionRange");
            }

            // The second dimension follows the same pattern with a cap of MaxLocationsCount, so a
            // To of 20 passes and 21 fails.
            if (!string.IsNullOrWhiteSpace(storageModule.SecondDimension?.To) &&
                int.TryParse(storageModule.SecondDimension.To, out var width) && width > MaxLocationsCount)
            {
                log.StorageModuleWithInvalidDimension(storageModule, storageModule.SecondDimension, operation);
                return EntityValidationServiceBase.Critical("InvalidDimensionRange");
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Checks a location under an Ahno device, with the manufacturer passed in as a string
        /// rather than read from a device.
        /// </summary>
        public static EntityValidationResult ValidateBeforeAddOrUpdate(
            StockLocation location,
            string manufacturer,
            string storageModuleAddress,
            Operation operation,
            StockEventSource log)
        {
            if (manufacturer != "AhnoSmartLock" && manufacturer != "AhnoToolAssembly")
                return EntityValidationServiceBase.Ok();

            // A missing X fails, and a present X must lie in 1 to MaxLocationsCount inclusive.
            if (!location.X.HasValue || location.X < 1 || location.X > MaxLocationsCount)
            {
                log.InvalidValueInAhnoSmartLockLocation(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), $"X: {location.X}");
                return EntityValidationServiceBase.Critical("InvalidAhnoLocation");
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}
