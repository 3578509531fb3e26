/*
 * Contract for converting between inventories, location assignment views and client inventory
 * items. Every conversion is an overload of Transform. One overload maps client inventory items
 * back to item assignments, and the others build client inventories or items from queryable
 * sources.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IInventoryTransformationService
    {
        /// <summary>
        /// Takes three queryable sources together with a key and a summary flag.
        /// </summary>
        IQueryable<ClientInventory> Transform(IQueryable<Inventory> inventories, IQueryable<ItemLocationAssignmentView> itemLocationAssignmentViews, IQueryable<SerializedItemInstanceView> serializedItemCounts, string key, bool summary);

        IEnumerable<InventoryItemAssignment> Transform(IEnumerable<ClientInventoryItem> clientInventoryItems);

        IQueryable<ClientInventoryItem> Transform(
            IQueryable<InventoryItemAssignment> assignments,
            IQueryable<ItemLocationAssignmentView> views);

        /// <summary>
        /// Builds client inventory items from location assignment views alone, with no assignments
        /// input.
        /// </summary>
        IQueryable<ClientInventoryItem> Transform(
            IQueryable<ItemLocationAssignmentView> assignments);
    }
}
