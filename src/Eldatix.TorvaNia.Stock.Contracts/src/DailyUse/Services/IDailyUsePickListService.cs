/*
 * Contract for pick lists on a device, combining the pick-list contract with the entity-service
 * contract for PickList. The signatures fit a pick flow: find available pick lists, get the items
 * available from one of them, get locations for the chosen items, and record the picks under a
 * transaction id. GetSummary takes the same device, list and transaction ids, so it can report on
 * the picks recorded under that transaction.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views.PickLists;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUsePickListService : IPickListService, IEntityService<PickList>
    {
        PickListView GetView(string pickListId);

        /// <summary>
        /// Asynchronous, and takes a CancellationToken so the caller can stop the lookup.
        /// </summary>
        Task<IReadOnlyCollection<PickListListView>> GetAvailablePickListsForPrincipalAsync(string deviceId, CancellationToken cancellationToken);

        /// <summary>
        /// Narrows the items by the caDefinitionIds array as well as by device and list.
        /// </summary>
        IReadOnlyCollection<AvailableForPickFromPickListView> GetItemsAvailableForPrincipal(string deviceId, string pickListId, string[] caDefinitionIds);

        IReadOnlyCollection<ItemLocationForPickView> GetLocationsForItems(string deviceid, string pickListId, IReadOnlyCollection<AvailableForPickView> itemsToPick);

        IReadOnlyCollection<Pick> PickFromListForPrincipal(string deviceId, string pickListId, string transactionId, IReadOnlyCollection<Pick> picks);

        /// <summary>
        /// Same as the overload above, but also takes the vending transactions that go with the
        /// picks.
        /// </summary>
        IReadOnlyCollection<Pick> PickFromListForPrincipal(string deviceId, string pickListId, string transactionId, IReadOnlyCollection<Pick> picks, IReadOnlyCollection<VendingTransaction> vendingTransactions);

        IReadOnlyCollection<PickListSummaryView> GetSummary(string deviceId, string pickListId, string transactionId);
    }

}
