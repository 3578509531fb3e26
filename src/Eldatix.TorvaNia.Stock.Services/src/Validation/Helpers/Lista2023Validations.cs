/*
 * Validates devices whose manufacturer equals StockResources.Lista2023, and the locations in them;
 * other manufacturers get Ok(). A device needs an IP address and a positive port number from
 * NetHelper.GetPortNo. A location can be created only when isControlled is true. A location in a
 * non-controlled module needs non-negative X and Y. Each failure is logged and returns Critical.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Infrastructure.Url;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class Lista2023Validations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice,
            Operation operation, StockEventSource log)
        {
            if (storageDevice.Manufacturer != AdminPortal.Resources.StockResources.Lista2023)
            {
                return Ok();
            }

            if (string.IsNullOrWhiteSpace(storageDevice.IPAddress))
            {
                log.IPAddressIsMissingOnLocationControlledStorageDevice(storageDevice);
                return Critical("IPAddressIsMissingOnLocationControlledStorageDevice");
            }

            // A null port number fails as well as zero or a negative one, which is stricter than
            // the MphAvc100Validations check.
            if (NetHelper.GetPortNo(storageDevice.IPAddress) == null || NetHelper.GetPortNo(storageDevice.IPAddress) <= 0)
            {
                log.PortNumberIsMissing(operation, storageDevice);
                return Critical("PortNumberIsMissing");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StockLocation location,
            (string Name, string Manufacturer) storageDevice, bool? isControlled, Operation operation, StockEventSource log)
        {
            if (storageDevice.Manufacturer != AdminPortal.Resources.StockResources.Lista2023)
            {
                return Ok();
            }

            // A null isControlled counts as false, so Create needs an explicit true.
            if (operation == Operation.Create && !isControlled.GetValueOrDefault())
            {
                log.CannotAddLocationToNonControlledModule(operation.ToString(), location.ToString(), storageDevice.Name);
                return Critical("CannotAddLocationToNonControlledModule");
            }

            // With a non-controlled module only non-Create operations reach this check, since
            // Create already returned. X=0, Y=0 passes, while X=-1 or a missing Y fails.
            if (!isControlled.GetValueOrDefault() &&
                (location.X == null || location.Y == null || location.X < 0 || location.Y < 0))
            {
                log.InvalidValueInLista2023Location(operation.ToString(), $"{location.X}:{location.Y}", "position");
                return Critical("MissingStockLocationPosition");
            }

            return Ok();
        }
    }
}
