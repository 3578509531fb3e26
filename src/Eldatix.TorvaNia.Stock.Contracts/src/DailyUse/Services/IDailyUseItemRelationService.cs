/*
 * Queries items related to a given item that are available for pick: alternatives, assemblies and
 * their items, hidden assembly items, master alternatives, master spare parts, matching items and
 * spare parts, plus a summary. Every method takes the same three inputs: an item id, a string
 * array of structures and authentication info.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemRelationService
    {
        IQueryable<ItemRelationAvailableForPickView> GetAlternativeItemsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetAssembliesForPick(string itemId,
            string[] caStructures,
            AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetAssemblyItemsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetHiddenAssemblyItemsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetMasterAlternativeItemsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetMasterSparePartsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        /// <summary>
        /// Here the array parameter is named caStructure in the singular, unlike the others, so
        /// callers using named arguments must use that spelling.
        /// </summary>
        IQueryable<ItemRelationAvailableForPickView> GetMatchingItemsForPick(
            string itemId, string[] caStructure, AuthenticationInfo authentication);

        IQueryable<ItemRelationAvailableForPickView> GetSparePartsForPick(
            string itemId, string[] caStructures, AuthenticationInfo authentication);

        /// <summary>
        /// Returns one summary view rather than a query, from the same inputs.
        /// </summary>
        ItemRelationSummaryView GetItemRelationSummary(
            string itemId, string[] caStructures, AuthenticationInfo authentication);
    }
}
