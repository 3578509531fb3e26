/*
 * Copies the service vendor and calibration data of an item onto a ServiceEvent. Items without
 * service calibration leave the event untouched.
 */
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class ServiceVendorHelper
    {
        public static void Update(ServiceEvent @event, Item item, VendorSettings vendorSettings, IVendorSettingsRepository vendorSettingsRepository)
        {
            if (!item.HasServiceCalibration)
            {
                return;
            }

            // Reuses the passed vendor settings when their id equals the item's service vendor id,
            // and otherwise loads the vendor from the repository. Two null ids also count as
            // equal.
            var serviceVendor = item.ServiceCalibration?.ServiceVendorId == vendorSettings?.Id ? vendorSettings : vendorSettingsRepository.Get(item.ServiceCalibration?.ServiceVendorId);

            Update(@event, item, serviceVendor);
        }

        public static void Update(ServiceEvent @event, Item item, VendorSettings serviceVendorSettings)
        {
            if (!item.HasServiceCalibration)
            {
                return;
            }

            @event.ServiceVendorId = serviceVendorSettings?.Id;
            @event.ServiceVendorBusinessId = serviceVendorSettings?.VendorId;
            @event.ServiceVendorName = serviceVendorSettings?.Name;
            @event.ServiceCode = item.ServiceCalibration?.Code;
            // The price is converted with the vendor's currency ratios only when both the vendor
            // settings and a calibration price exist. Otherwise it stays null.
            @event.ServicePrice = serviceVendorSettings != null && item.ServiceCalibration?.Price != null
                    ? CurrencyConversion.ToSystem(serviceVendorSettings.CurrencyRationFrom, serviceVendorSettings.CurrencyRationTo, item.ServiceCalibration.Price.Value)
                    : (decimal?)null;
        }
    }
}
