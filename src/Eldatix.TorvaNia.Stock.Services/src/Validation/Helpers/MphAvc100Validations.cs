/*
 * Validates devices whose manufacturer equals StockResources.MphAvc100; other manufacturers get
 * Ok(). An IP address is required. A port number found in the address must be positive. On Create,
 * NumberOfLocations must be between 1 and 100. Failures are logged and return Critical.
 */
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public sealed class MphAvc100Validations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice, Operation operation, StockEventSource log)
        {
            if (storageDevice.Manufacturer != AdminPortal.Resources.StockResources.MphAvc100)
            {
                return Ok();
            }

            if (string.IsNullOrWhiteSpace(storageDevice.IPAddress))
            {
                log.IPAddressIsMissingOnLocationControlledStorageDevice(storageDevice);
                return Critical("IPAddressIsMissingOnLocationControlledStorageDevice");
            }

            // Only a port number that is present and zero or negative fails, and a null from
            // GetPortNo passes, unlike Lista2023Validations.
            if ((NetHelper.GetPortNo(storageDevice.IPAddress) != null && NetHelper.GetPortNo(storageDevice.IPAddress) <= 0))
            {
                log.PortNumberIsMissing(operation, storageDevice);
                return Critical("PortNumberIsMissing");
            }

            // Checked only on Create, so updates keep whatever count was set: 0 and 101 fail, 1
            // and 100 pass.
            if (operation == Operation.Create && (storageDevice.NumberOfLocations < 1 || storageDevice.NumberOfLocations > 100))
            {
                log.InvalidNumberOfLocations(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), storageDevice.Name);
                // The %MIN% and %MAX% placeholders repeat the bounds from the condition above, so
                // changing one means changing the other.
                return Critical("InvalidNumberOfLocations", new Dictionary<string, string>
                {
                    { "%MIN%", "1" },
                    { "%MAX%", "100" }
                });
            }

            return Ok();
        }
    }
}
