/*
 * Exposes daily-use stock locations as queryable views filtered by device and, optionally, by
 * storage device and module. It also converts between entity and view. Going to a view, properties
 * are copied and a display name is built from the storage device, module and location names, which
 * are looked up by the entity's ids. Going back, properties are copied and no lookups are made.
 */
#region

using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

#endregion

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseStockLocationService : StockLocationEntityService<DailyUseStockLocation>, IDailyUseStockLocationService
    {
        #region IDailyUseStockLocationService members

        public IQueryable<StockLocationView> GetEntitiesViews(string deviceId)
        {
            // Passing null for both storage ids leaves only the device filter.
            return GetEntitiesViews(deviceId, null, null);
        }

        public IQueryable<StockLocationView> GetEntitiesViews(string deviceId, string storageDeviceId, string storageModuleId)
        {
            // A null storage device or module id applies no filter on it.
            return GetEntitiesIncludedViews(deviceId, null)
                .Where(x => (storageDeviceId == null || x.StorageDeviceId == storageDeviceId) &&
                            (storageModuleId == null || x.StorageModuleId == storageModuleId));
        }

        public StockLocationView Transform(DailyUseStockLocation stockLocation)
        {
            StorageDevice storageDevice = StorageDeviceRepository.Get(stockLocation.StorageDeviceId);
            // Searches all module views by passing a null device id and matching on the entity's
            // module id, so a missing module yields null.
            StorageModuleView storageModule =
                _storageModuleService.GetEntitiesViews(null).Where(x => x.Id == stockLocation.StorageModuleId).FirstOrDefault();

            var stockLocationView = new StockLocationView();
            Copier.CopyProperties(stockLocation, stockLocationView);
            // With device "A", module "M1" and location "L3" this gives "A-M1-L3". Without a
            // device it gives "-M1-L3", and without a module it gives "A-L3".
            stockLocationView.DisplayName = (storageDevice != null ? storageDevice.Name : "") + (storageModule != null ? "-" + storageModule.Name : "") + "-" + stockLocation.Name;
            return stockLocationView;
        }

        public DailyUseStockLocation Transform(StockLocationView view)
        {
            var stockLocation = new DailyUseStockLocation();
            // The entity holds only what the copy carries over from the view, and no display name
            // is involved in this direction.
            Copier.CopyProperties(view, stockLocation);
            return stockLocation;
        }

        #endregion
    }
}
