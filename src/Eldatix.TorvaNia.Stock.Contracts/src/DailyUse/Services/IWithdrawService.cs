/*
 * Records withdrawals. Pick-for-service and pick-for-transfer each come as a pair of methods. A
 * Transform method turns location views into action pairs, and its output type is the input of the
 * matching AddMany method, which returns item action views.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IWithdrawService
    {
        void AddWithdraw(Withdraw item, string transactionId);
        IEnumerable<ItemActionView> AddManyPickForService(IEnumerable<ActionPickForServicePair> pairs, string deviceId);
        IEnumerable<ActionPickForServicePair> TransformPickForService(ItemLocationForItemActionView[] views, string deviceId);

        /// <summary>
        /// Unlike the service counterpart, this one takes no device id.
        /// </summary>
        IEnumerable<ItemActionView> AddManyPickForTransfer(IEnumerable<ActionPickForTransferPair> pairs);
        IEnumerable<ActionPickForTransferPair> TransformPickForTransfer(ItemLocationForItemActionView[] views, string deviceId);
    }
}
