/*
 * Classifies device state: a device counts as locked only when its information carries a Lost or
 * Decommissioned status.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    public static class DeviceExtensions
    {
        public static bool IsLocked(this Device device)
        {
            // A null device, null information or missing status all give false instead of
            // throwing.
            var status = device?.DeviceInformation?.Status;
            if (!status.HasValue)
            {
                return false;
            }

            return status.IsOfLockedDevice();
        }

        public static bool IsOfLockedDevice(this DeviceStatus? status)
        {
            return status == DeviceStatus.Lost || status == DeviceStatus.Decommissioned;
        }
    }
}
