/*
 * Checks cabinets, drawers and locations of one manufacturer's hardware, where a device holds one
 * master cabinet plus extension cabinets told apart by box number. The cabinet rules cover the
 * master's IP address, the single master, an extension's need for a master and a box number above
 * 1, and unique box numbers. The delete rule keeps a master while extensions exist. Drawer
 * addresses and location coordinates get fixed integer ranges, and the first failing check is
 * logged and returned as Critical.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    /// <summary>
    /// Validates NorteTor cabinets, drawers and locations. Every method returns Ok for other
    /// manufacturers, so callers can run all manufacturer validators on any entity.
    /// </summary>
    public class NorteTorValidations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice entity, Device device,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsNorteTor(entity.Manufacturer))
                return Ok();

            // Only a master cabinet needs an IP address. An extension with none falls through to
            // the remaining checks.
            if (string.IsNullOrWhiteSpace(entity.IPAddress))
            {
                if (entity.CabinetType == CabinetType.CabinetTypeMaster)
                {
                    log.IPAddressIsMissingOnLocationControlledStorageDevice(entity);
                    return Critical("IPAddressIsMissingOnLocationControlledStorageDevice");
                }
            }

            if (entity.CabinetType == CabinetType.CabinetTypeMaster) // Master-Cabinet
            {
                // Another master in the device rejects the save. This cabinet's own record is
                // excluded when it has an Id, so re-saving an existing master passes.
                if (device.StorageDevices?.FirstOrDefault(sd => sd.CabinetType == CabinetType.CabinetTypeMaster &&
                         (entity.Id == null || sd.Id != entity.Id)) != null)
                {
                    log.MoreMastersNotAllowedForStorageDevice(device, operation);
                    return Critical("MultipleMasterCabinets");
                }
            }
            else if (entity.CabinetType == CabinetType.CabinetTypeSlave) // Extension-Cabinet
            {
                // An extension is rejected unless the device already lists a master, so the master
                // has to be stored before any of its extensions.
                if (device.StorageDevices?.FirstOrDefault(sd => sd.CabinetType == CabinetType.CabinetTypeMaster) == null)
                {
                    log.MasterCabinetIsMissing(device, operation);
                    return Critical("MissingMasterCabinet");
                }

                // Extension box numbers start at 2. A null box number or one of 1 or less is
                // rejected, so 1 fails and 2 passes.
                if (!entity.BoxNumber.HasValue || entity.BoxNumber.Value <= 1)
                {
                    log.IncorrectExtensionIdForStorageDevice(entity, operation);
                    return Critical("IncorrectExtensionCabinetIDForSlave");
                }
            }

            // Box numbers are unique across every cabinet of the device, masters included, using
            // the same own-record exclusion as the master check. A cabinet without a box number
            // skips this test.
            if (entity.BoxNumber.HasValue)
            {
                if (device.StorageDevices?.FirstOrDefault(sd => sd.BoxNumber == entity.BoxNumber &&
                         (entity.Id == null || sd.Id != entity.Id)) != null)
                {
                    log.MultipleStorageDevicesWithSameExtensionID(entity, operation);
                    return Critical("MultipleStorageDevicesWithSameCabinetExtensionID");
                }
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeDelete(StorageDevice entity, Device device,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsNorteTor(entity.Manufacturer))
                return Ok();

            // Deleting a master fails while any extension is listed on the device. With no device,
            // or for an extension cabinet, deletion passes.
            if (entity.CabinetType == CabinetType.CabinetTypeMaster && device != null) // Master-Cabinet
            {
                if ((device?.StorageDevices.FirstOrDefault(x => x.CabinetType == CabinetType.CabinetTypeSlave)) != null)
                {
                    log.CannotDeleteMasterStorageDeviceWhenExtensionExists(entity, operation);
                    return Critical("CannotDeleteMasterWhenSlaveExists");
                }
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice,
            StorageModule storageModule,
            Operation operation, StockEventSource log)
        {
            if (!StorageModuleValidationHelper.IsNorteTor(storageDevice.Manufacturer))
                return Ok();

            // The drawer address must parse as an integer from 1 to 28. Text that does not parse
            // fails, as does "0" or "29".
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
            if (!StorageModuleValidationHelper.IsNorteTor(manufacturer))
                return Ok();

            // X must lie in 1 to 28 and Z in 1 to 90, with X checked first. Y is not bounded.
            if (!location.X.HasValue || !(location.X.Value >= 1 && location.X.Value <= 28))
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), $"X: {location.X}", location.ToString(),
                    "NorteTor");
                return Critical("InvalidLocationSettingsInLantarioDevice");
            }

            if (!location.Z.HasValue || !(location.Z.Value >= 1 && location.Z.Value <= 90))
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), $"Z: {location.Z}", location.ToString(),
                    "NorteTor");
                return Critical("InvalidLocationSettingsInLantarioDevice");
            }

            return Ok();
        }
    }
}
