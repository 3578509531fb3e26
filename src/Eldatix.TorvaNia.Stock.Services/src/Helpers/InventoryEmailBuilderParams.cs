/*
 * Carries what InventoryEmailBuilder reads: the device and the repository used to look up its
 * name, the footer customer name, the Comment column flag, and the time settings for
 * last-inventory dates.
 */
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    public class InventoryEmailBuilderParams
    {
        public string DeviceId { get; set; }

        public IDeviceRepository DeviceRepository { get; set; }

        public string CustomerName { get; set; }

        public bool IsMandatoryReasonCodeForDiscrepancy { get; set; }

        public string TimeFormat { get; set; }

        public string TimeZone { get; set; }

        public bool? AdjustDaylight { get; set; }
    }
}
