/*
 * Contract for item action lists on a device. It covers service and calibration views, transfer
 * views, lists filtered by item, single views, and creation of service lists.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemActionListService
    {
        IQueryable<ServiceListPickView> GetServiceCalibrationListViews(string deviceId);

        IQueryable<TransferListPickView> GetTransferListViews(string deviceId);

        IQueryable<ItemActionListQuantityView> GetItemActionListViewsByItemIdAndAvailableQuantity(string itemId, string deviceId);

        IQueryable<ItemActionListQuantityView> GetActiveOrdersForItem(string itemId, string deviceId);

        IQueryable<ItemActionListView> GetViews();

        ItemActionListView GetView(string id);

        /// <summary>
        /// Takes vendor, device and stock, each as an id and a name.
        /// </summary>
        ItemActionListView AddServiceList(string vendorId, string vendorName, string deviceId, string deviceName, string stockId, string stockName);

        /// <summary>
        /// Takes only a device id and an Item, with no vendor or stock parameters.
        /// </summary>
        ItemActionListView GetOrAddServiceList(string deviceId, Item item);
    }
}
