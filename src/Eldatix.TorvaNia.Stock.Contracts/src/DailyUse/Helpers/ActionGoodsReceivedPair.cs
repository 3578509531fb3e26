/*
 * Binds an item action to one GoodsReceived entity, passed to the base class as a one-element
 * array.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionGoodsReceivedPair : ItemActionOperationEntityPair<GoodsReceived>
    {
        public ActionGoodsReceivedPair(ItemActionView itemAction, GoodsReceived entity)
            : base(itemAction, new[] { entity })
        {

        }
    }
}
