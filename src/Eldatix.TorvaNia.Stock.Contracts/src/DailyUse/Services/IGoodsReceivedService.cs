/*
 * Two-step contract for goods received. Transform turns item action quantity views into
 * ActionGoodsReceivedPair values, and AddMany takes those pairs and returns item action views.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IGoodsReceivedService
    {
        IEnumerable<ActionGoodsReceivedPair> Transform(ItemActionQuantityView[] views, string deviceId);

        IEnumerable<ItemActionView> AddMany(IEnumerable<ActionGoodsReceivedPair> pairs, string deviceId);
    }
}
