/*
 * Checks cabinets, drawers and stock locations for one manufacturer, recognised by an exact,
 * case-sensitive comparison of the manufacturer string. Each failing check logs the customer id
 * from the current thread's principal together with the operation and the offending value, then
 * returns a Critical result, so the first failure ends validation. Numeric fields stored as text
 * are parsed with TryParse and the success flag is ignored. Text that is null or does not parse
 * therefore yields 0, which every parsed range below rejects.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Security;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class SignifiToolboxValidations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice, Device device,
            Operation operation, StockEventSource log)
        {
            if (storageDevice.Manufacturer != "SignifiToolbox")
                return Ok();

            // Box numbers outside 1 to 5 are rejected before the uniqueness test runs.
            if (storageDevice.BoxNumber < 1 || storageDevice.BoxNumber > 5)
            {
                log.InvalidValueInSignifiToolboxStorageDevice(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"BoxNumber: {storageDevice.BoxNumber}");
                return Critical("InvalidSignifiToolboxCabinetId");
            }

            // The pair of communication port and box number must be unique in the device. For
            // example, box 2 on the same port as another cabinet fails, while box 2 on a different
            // port passes. The cabinet's own record is skipped by comparing Ids.
            if (device.StorageDevices.Any(x =>
                x.Id != storageDevice.Id &&
                x.BoxNumber == storageDevice.BoxNumber &&
                x.CommunicationPort == storageDevice.CommunicationPort))
            {
                log.InvalidValueInSignifiToolboxStorageDevice(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(),
                    $"CommunicationPort: {storageDevice.CommunicationPort} + BoxNumber: {storageDevice.BoxNumber}");
                return Critical("SignifiToolboxCommuncationPortCabinetIdTupleExists");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice storageDevice,
            StorageModule storageModule,
            Operation operation, StockEventSource log)
        {
            if (storageDevice.Manufacturer != "SignifiToolbox")
                return Ok();

            // First-dimension bounds must each be 1 to 8 and second-dimension bounds 1 to 7, and a
            // null dimension gives 0 and fails. From and To are checked separately, not against
            // each other, so From 6 with To 3 passes.
            short.TryParse(storageModule.FirstDimension?.From, out short from_dim_1);
            if (from_dim_1 < 1 || from_dim_1 > 8)
            {
                log.InvalidValueInSignifiToolboxStorageModule(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"FirstDimension.From: {storageModule.FirstDimension?.From}");
                return Critical("InvalidSignifiToolboxDimensions");
            }

            short.TryParse(storageModule.FirstDimension?.To, out short to_dim_1);
            if (to_dim_1 < 1 || to_dim_1 > 8)
            {
                log.InvalidValueInSignifiToolboxStorageModule(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"FirstDimension.To: {storageModule.FirstDimension?.To}");
                return Critical("InvalidSignifiToolboxDimensions");
            }

            short.TryParse(storageModule.SecondDimension?.From, out short from_dim_2);
            if (from_dim_2 < 1 || from_dim_2 > 7)
            {
                log.InvalidValueInSignifiToolboxStorageModule(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"SecondDimension.From: {storageModule.SecondDimension?.From}");
                return Critical("InvalidSignifiToolboxDimensions");
            }

            short.TryParse(storageModule.SecondDimension?.To, out short to_dim_2);
            if (to_dim_2 < 1 || to_dim_2 > 7)
            {
                log.InvalidValueInSignifiToolboxStorageModule(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"SecondDimension.To: {storageModule.SecondDimension?.To}");
                return Critical("InvalidSignifiToolboxDimensions");
            }

            // The drawer address must be 1 to 11 and not already used by another drawer of the
            // cabinet. The duplicate test compares the raw strings, so "3" and "03" count as
            // different addresses although both parse to 3.
            short.TryParse(storageModule.Address, out short address);
            if (address < 1 || address > 11 || storageDevice.StorageModules.Any(x =>
                    x.Id != storageModule.Id &&
                    x.Address == storageModule.Address))
            {
                log.InvalidValueInSignifiToolboxStorageModule(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"Address: {address}");
                return Critical("InvalidSignifiToolboxDrawerAddress");
            }

            return Ok();
        }

        public static EntityValidationResult ValidateBeforeAddOrUpdate(StockLocation location, string manufacturer,
            string storageModuleAddress, bool? isControled,
            Operation operation, StockEventSource log)
        {
            if (manufacturer != "SignifiToolbox")
                return Ok();

            // A location marked as controlled skips every remaining check. A null or false value
            // runs them.
            if (isControled.HasValue && isControled.Value)
                return Ok();

            if (!location.X.HasValue || location.X < 1 || location.X > 11)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"X: {location.X}");
                return Critical("InvalidSignifiToolboxLocation");
            }

            // X must equal the drawer address, which places the location in its own drawer: X 4
            // with address "4" passes, while X 4 with address "5" fails. X is already 1 to 11
            // here, so an address that parses to 0 always fails.
            short.TryParse(storageModuleAddress, out short drawerAddressValue);
            if (location.X != drawerAddressValue)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"(X: {location.X} != StorageModule.Address)");
                return Critical("InvalidSignifiToolboxLocationAddress");
            }

            // Y is limited to 1 to 8 and Z to 1 to 7, the same limits as the drawer's first and
            // second dimensions.
            if (!location.Y.HasValue || location.Y < 1 || location.Y > 8)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"Y: {location.Y}");
                return Critical("InvalidSignifiToolboxLocation");
            }

            if (!location.Z.HasValue || location.Z < 1 || location.Z > 7)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"Z: {location.Z}");
                return Critical("InvalidSignifiToolboxLocation");
            }

            // Each of the three dimension sizes must be present and greater than zero. They are
            // checked in the order X, Y, Z, and only the first failing one is reported.
            if (location.Dimension == null || location.Dimension.X == null || location.Dimension.X <= 0)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"dimension X: {location?.Dimension?.X}");
                return Critical("InvalidDimensionRange");
            }

            if (location.Dimension == null || location.Dimension.Y == null || location.Dimension.Y <= 0)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"dimension Y: {location?.Dimension?.Y}");
                return Critical("InvalidDimensionRange");
            }

            if (location.Dimension == null || location.Dimension.Z == null || location.Dimension.Z <= 0)
            {
                log.InvalidValueInSignifiToolboxLocation(Thread.CurrentPrincipal.GetCustomerId(),
                    operation.ToString(), $"dimension Z: {location?.Dimension?.Z}");
                return Critical("InvalidDimensionRange");
            }

            return Ok();
        }
    }
}
