/*
 * Contract for recording picks on a device, extending the entity service for Pick. It adds pick
 * queries per item, picks available for return, and pick info.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Linq;
using System.Security.Principal;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IPickService : IEntityService<Pick>
    {
        /// <summary>
        /// A pick outside any transaction.
        /// </summary>
        IEnumerable<Pick> Add(Pick pick, string deviceId);

        /// <summary>
        /// Each longer Add overload adds a transaction id, and then either a pre-transaction
        /// quantity with a flow type or a pick list id. Every overload returns a sequence of picks.
        /// </summary>
        IEnumerable<Pick> Add(Pick pick, string deviceId, string transactionId);

        IEnumerable<Pick> Add(Pick pick, string deviceId, string transactionId, int? quantityBeforeTransaction, OperationFlowType flowType);

        IEnumerable<Pick> Add(Pick pick, string deviceId, string transactionId, string pickListId);

        /// <summary>
        /// Takes the PickList object itself, not its id.
        /// </summary>
        IEnumerable<Pick> AddForAssembly(Pick entity, string deviceId, string transactionId, PickList pickList);

        IQueryable<PicksForItemView> GetPicksForItem(string itemId, string deviceId);

        /// <summary>
        /// Filters by principal and LocationAssignmentRule, plus three flags for user, durables and
        /// consumables.
        /// </summary>
        IEnumerable<AvailablePickForReturnView> GetAvailablePicksForReturn(string deviceId, IPrincipal principal, LocationAssignmentRule rule, bool filterByUser, bool durablesOnly, bool consumablesOnly);

        ItemPicksInfoView GetItemPicksInfo(PickInfoParameter parameter, string deviceId);
    }
}
