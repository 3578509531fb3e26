/*
 * Checks storage cabinets, their drawers and stock locations against one manufacturer's hardware
 * limits. Each method returns Ok at once when the manufacturer check fails. Otherwise the checks
 * run in a fixed order, and the first failure is logged through the event source and returned as a
 * Critical result naming the rule, so later checks are never reached.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    /// <summary>
    /// Validates Lantario TB300 cabinets, drawers and locations. It has the same shape as the ASK200
    /// rules, but it draws no master/extension distinction. Other manufacturers always pass.
    /// </summary>
    public class LantarioTb300Validations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice entity, Device device,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsLantarioTB300(entity.Manufacturer))
                return Ok();

            // The IP address is tested before the serial number, so a cabinet lacking both reports
            // only the missing IP address.
            if (string.IsNullOrWhiteSpace(entity.IPAddress))
            {
                log.IPAddressIsMissingOnLocationControlledStorageDevice(entity);
                return Critical("IPAddressIsMissingOnLocationControlledStorageDevice");
            }

            if (string.IsNullOrWhiteSpace(entity.SerialNumber))
            {
                log.SerialNoIsMissingOnLocationControlledStorageDevice(entity);
                return Critical("SerialNoIsMissingOnLocationControlledStorageDevice");
            }

            // A serial number must be unique in the device. When entity.Id is null, as for a new
            // cabinet, any match is a conflict. Otherwise the cabinet's own record is skipped, so
            // an update keeps its serial. A null StorageDevices list finds nothing and passes.
            if (device.StorageDevices?.FirstOrDefault(sd => sd.SerialNumber == entity.SerialNumber &&
                                                            (entity.Id == null || sd.Id != entity.Id)) != null)
            {
                log.MultipleStorageDevicesWithSameSerialNumber(entity, operation);
                return Critical("MultipleStorageDevicesWithSameSerialNumber");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice,
            StorageModule storageModule,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsLantarioTB300(storageDevice.Manufacturer))
                return Ok();

            // The drawer address is text and must parse as an integer from 1 to 28. For example
            // "28" passes, while "29", "0" or "A1" fail.
            if (!int.TryParse(storageModule.Address, out int drawerAddressValue) ||
                drawerAddressValue < 1 || drawerAddressValue > 28)
            {
                log.InvalidStorageModuleAddressForLantarioStorageDevice(storageDevice.ToString(), storageModule.Address);
                return Critical("InvalidStorageModuleAddressForLantarioDevice");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StockLocation location, string manufacturer,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsLantarioTB300(manufacturer))
                return Ok();

            // Only X (1 to 28) and Z (1 to 90) are bounded, and Y is not checked. X is tested
            // first, so a location that is bad in both reports only X.
            if (!location.X.HasValue || !(location.X.Value >= 1 && location.X.Value <= 28))
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), string.Format($"X: {location.X}"),
                    location.ToString(), "Lantario TB300");
                return Critical("InvalidLocationSettingsInLantarioDevice");
            }

            if (!location.Z.HasValue || !(location.Z.Value >= 1 && location.Z.Value <= 90))
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), string.Format($"Z: {location.Z}"),
                    location.ToString(), "Lantario TB300");
                return Critical("InvalidLocationSettingsInLantarioDevice");
            }

            return Ok();
        }
    }
}
