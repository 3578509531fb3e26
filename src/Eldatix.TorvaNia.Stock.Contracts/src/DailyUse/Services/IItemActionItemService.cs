/*
 * Contract for the contents of an item action list: quantity totals per list, and item views with
 * a flag that selects the transfer case.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemActionItemService
    {
        IQueryable<AggregatedItemActionView> GetItemQuantityAggregationByList(string listId, string deviceId);

        IQueryable<ItemActionItemView> GetItemActionItemViews(string deviceId, string listId, bool isForTransfer);
    }
}
