/*
 * Read-write contract for item actions, built on the read-only ItemActionView service. It provides
 * lookups by id, by list and item, and by id array, plus quantity updates, creation and deletion.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemActionService : IReadOnlyService<ItemActionView>
    {
        ItemActionView GetView(string id);

        IQueryable<ItemActionView> GetViews(string itemActionListId, string itemId);

        IQueryable<ItemActionView> GetViews(string[] Ids);

        IQueryable<ItemActionView> GetSerializedViews();

        IQueryable<ItemActionPickView> GetPickViews();

        /// <summary>
        /// Takes a whole view and returns an ItemActionQuantity.
        /// </summary>
        ItemActionQuantity UpdateQuantities(ItemActionView item);

        /// <summary>
        /// Every quantity and the rule are nullable, so a caller can pass null for any of them. The
        /// result is reported as a bool.
        /// </summary>
        bool UpdateItem(string id, int? totalQuantity, int? availableQuantity, int? canceledQuantity, LocationAssignmentRule? rule, string serialNumber, string deviceId);

        ItemActionView AddActionListItem(string itemActionListId, string itemId, string serialNumber, QuantityUnits units);

        /// <summary>
        /// Extends the four-argument overload with total, not-received and available quantities, a
        /// device id and an optional rule.
        /// </summary>
        ItemActionView AddActionListItem(string itemActionListId, string itemId, string serialNumber, QuantityUnits units, int totalQuantity, int notReceivedQty, int availableQty, string deviceId, LocationAssignmentRule? rule);

        /// <summary>
        /// Takes the list view, an Item and a serial number instead of ids and units.
        /// </summary>
        ItemActionView GetOrAddActionListItem(ItemActionListView list, Item item, string serialNumber);

        bool Delete(string id);
    }
}
