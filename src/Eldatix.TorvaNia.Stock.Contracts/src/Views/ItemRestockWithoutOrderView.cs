/*
 * Item and quantity to restock without an order, with an optional location rule and a lot number.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemRestockWithoutOrderView
    {
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public LocationAssignmentRule? Rule { get; set; }
        public string LotNumber { get; set; }
    }
}
