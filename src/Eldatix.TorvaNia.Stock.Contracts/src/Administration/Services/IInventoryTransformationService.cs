/*
 * Converts between stored inventory data and client-facing inventory forms through four Transform
 * overloads. The queryable overloads combine inventories or assignments with item location
 * assignments and serialized items, while one overload maps client inventory items back to
 * InventoryItemAssignment.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IInventoryTransformationService
    {
        /// <summary>
        /// Transform inventories from expanded form (including item-device assignments) to normalized form.
        /// </summary>
        IQueryable<ClientInventory> Transform(IQueryable<Inventory> inventories, IQueryable<ItemLocationAssignment> itemLocationAssignments,
            IQueryable<SerializedItemInstance> serializedItems, string key, bool summary);

        /// <summary>
        /// The only overload that works on in-memory sequences and converts from client form to
        /// stored form.
        /// </summary>
        IEnumerable<InventoryItemAssignment> Transform(IEnumerable<ClientInventoryItem> clientInventoryItems);
        IQueryable<ClientInventoryItem> Transform(IQueryable<InventoryItemAssignment> assignments,
            IQueryable<ItemLocationAssignment> itemLocationAssignments,
            IQueryable<SerializedItemInstance> serializedItems);

        /// <summary>
        /// Builds client inventory items from item location assignments and serialized items,
        /// without InventoryItemAssignment input.
        /// </summary>
        IQueryable<ClientInventoryItem> Transform(IQueryable<ItemLocationAssignment> assignments,
            IQueryable<SerializedItemInstance> serializedItems);
    }
}
