/*
 * Contract that returns item action quantity views for a list on a device: received views,
 * not-received views, and restock views that are also narrowed by item.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemActionQuantityService
    {
        IQueryable<ItemActionQuantityView> GetReceiveItemViews(string listId, string deviceId);

        IQueryable<ItemActionQuantityView> GetRestockItemViews(string listId, string itemId, string deviceId);

        IQueryable<ItemActionQuantityView> GetNotReceivedItemViews(string listId, string deviceId);
    }
}
