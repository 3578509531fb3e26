using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Model.EventSource;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource
    {
        // The inventory-count helpers: each flattens the assignment and operation to strings and
        // forwards them to the event of the same name.

        [NonEvent]
        public void CannotFindInventoryItemToChangeQuantity(InventoryItemAssignment inventoryItem, string username)
        {
            CannotFindInventoryItemToChangeQuantity(inventoryItem?.Id, username);
        }

        [NonEvent]
        public void RealQuantityCannotBeLessThanZero(InventoryItemAssignment inventoryItem, int? quantity, Operation operation)
        {
            RealQuantityCannotBeLessThanZero(operation.ToString(), inventoryItem?.ToString(), quantity?.ToString());
        }

        [NonEvent]
        public void CannotChangeQuantityWithoutReason(InventoryItemAssignment inventoryItem, Operation operation)
        {
            CannotChangeQuantityWithoutReason(operation.ToString(), inventoryItem?.ToString());
        }
    }
}
