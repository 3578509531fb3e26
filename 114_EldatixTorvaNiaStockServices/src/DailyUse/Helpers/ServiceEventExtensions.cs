using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    /// <summary>
    /// The extension form of <see cref="ServiceVendorHelper.Update(ServiceEvent, Item, VendorSettings)"/> that the
    /// usage-cost events of picks and returns call.
    /// </summary>
    internal static class ServiceEventExtensions
    {
        public static void Update(this ServiceEvent @event, Item item, VendorSettings serviceVendorSettings)
        {
            ServiceVendorHelper.Update(@event, item, serviceVendorSettings);
        }
    }
}
