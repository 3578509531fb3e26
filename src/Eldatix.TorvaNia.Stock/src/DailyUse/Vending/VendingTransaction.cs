/*
 * Records a vending transaction for a customer: storage device, stock location, an optional
 * location rule and a quantity dispensed that may be absent.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Vending
{
    public sealed class VendingTransaction
    {
        public string Id { get; set; }
        public int CustomerId { get; set; }
        public string StorageDeviceId { get; set; }
        public string StockLocationId { get; set; }
        public LocationAssignmentRule? LocationRule { get; set; }
        public int? QtyDispensed { get; set; }
    }
}
