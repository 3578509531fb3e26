/*
 * Contract for stock locations in daily use. It offers a single view by id, views for a device
 * narrowed by location id or by storage device and module, and the recycle locations of a device.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseStockLocationService: IDailyUseEntityService<DailyUseStockLocation, StockLocationView>
    {
        StockLocationView GetView(string id);

        IQueryable<StockLocationView> GetEntitiesIncludedViews(string deviceId, string locationId);

        IQueryable<StockLocationView> GetEntitiesViews(string deviceId, string storageDeviceId, string storageModuleId);
        /// <summary>
        /// Returns a single LocationForRecycleView, not a query.
        /// </summary>
        LocationForRecycleView GetLocationsForRecycle(string deviceId);
    }

}
