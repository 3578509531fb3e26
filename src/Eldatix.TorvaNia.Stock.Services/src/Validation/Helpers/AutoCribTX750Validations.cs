/*
 * Applies placement rules to stock locations and storage modules whose manufacturer equals
 * StockResources.AutoCribTX750; any other manufacturer gets Ok() at once. The location overload
 * checks, in order, the Y dimension range, the Z range, a minimum Z for module 103, and which
 * module addresses may carry the through flag. The storage-module overload accepts only addresses
 * from a fixed list. Each failure is logged to the StockEventSource and returns Critical with a
 * resource key, and the first failing check decides the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class AutoCribTX750Validations : EntityValidationServiceBase
    {
        /// <summary>
        /// Shared by both overloads: it is one of the accepted module addresses, and locations in
        /// this module must have Z of at least 4.
        /// </summary>
        public const string TX750_MODULE_103 = "103";

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StockLocation location, string manufacturer, (string Name, string Address) storageModule,
            Operation operation, StockEventSource log)
        {
            if (manufacturer != AdminPortal.Resources.StockResources.AutoCribTX750)
            {
                return Ok();
            }

            // Y is inclusive 5..51: 4 or 52 fail, 5 and 51 pass, and a missing Y fails too.
            if (location?.Dimension.Y == null || location?.Dimension.Y < 5 || location?.Dimension.Y > 51)
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), $"Dimension.Y: {location?.Dimension.Y}",
                    location.ToString(), "AutoCrib TX750");
                return Critical("InvalidTX750Locations");
            }

            // Z is inclusive 0..59, and a null Z fails here.
            if (location?.Z == null || location?.Z < 0 || location?.Z > 59)
            {
                log.InvalidValueInAutocribLocation(operation.ToString(), $"Z: {location?.Z}", location.ToString(),
                    "AutoCrib TX750");
                return Critical("InvalidTX750Locations");
            }

            // Z.Value cannot throw here because the check above already rejected a null Z; module
            // 103 rejects Z values 0 to 3.
            if (storageModule.Address == TX750_MODULE_103 && location.Z.Value < 4)
            {
                log.InvalidTX750Locations(operation.ToString(), storageModule.Name, location.Z.Value);
                return Critical("InvalidTX750Locations");
            }

            if (location?.IsThrough == true)
            {
                // A location marked IsThrough is accepted only in these six modules.
                var validAddressesForThroughFlag = new List<string>() { "111", "115", "131", "135", "125", "121" };
                if (!validAddressesForThroughFlag.Contains(storageModule.Address))
                {
                    log.InvalidTX750ThroughLocations(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), storageModule.Address, location.Id);
                    return Critical("InvalidThroughFlagModuleCombination");
                }
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice, StorageModule storageModule, Operation operation, StockEventSource log)
        {
            if (storageDevice?.Manufacturer != AdminPortal.Resources.StockResources.AutoCribTX750)
            {
                return Ok();
            }

            var validTX750Addresses = new List<string>()
            {
                "10A", "10B", "10C", "10D", "10E", "10F", "101", "102", TX750_MODULE_103, "111", "112", "113", "114", "115", "116",
                "117", "118", "121", "122", "123", "124", "125", "126", "127", "128", "131", "132", "133", "134", "135", "136", "137", "138"
            };

            // List.Contains uses ordinal, case-sensitive string equality, so "10a" fails while
            // "10A" passes.
            if (!validTX750Addresses.Contains(storageModule.Address))
            {
                log.InvalidStorageModuleAddress(operation.ToString(), storageModule.Address, "AutoCrib TX750");
                return Critical("InvalidAutocribTX750StorageModuleAddress");
            }

            return Ok();
        }
    }
}
