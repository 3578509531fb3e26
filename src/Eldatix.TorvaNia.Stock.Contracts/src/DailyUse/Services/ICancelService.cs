/*
 * Transform turns a device's item action quantity views into action-cancel pairs, and AddMany
 * takes those pairs and returns item action views; a flag marks transfers.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface ICancelService
    {
        IEnumerable<ActionCancelPair> Transform(ItemActionQuantityView[] views, string deviceId);
        IEnumerable<ItemActionView> AddMany(IEnumerable<ActionCancelPair> pairs, string deviceId, bool forTransfer);
    }
}
