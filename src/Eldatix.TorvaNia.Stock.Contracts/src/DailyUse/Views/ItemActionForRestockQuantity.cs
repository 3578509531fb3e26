/*
 * Holds the quantity figures for one item action and item as independent settable ints; nothing
 * here derives one figure from another or checks them against each other.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemActionForRestockQuantity
    {
        public string ItemActionId { get; set; }

        public string ItemId { get; set; }

        public int Quantity { get; set; }

        public int TotalQuantity { get; set; }

        public int AvailableQuantity { get; set; }

        public int RestockedQuantity { get; set; }

        public int ReceivedQuantity { get; set; }

        public int NotReceivedQuantity { get; set; }
    }
}
