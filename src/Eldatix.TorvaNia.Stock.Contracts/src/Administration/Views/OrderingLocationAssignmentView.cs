/*
 * Assigns an item to a location within a stock and device, with a vendor, a service vendor, a
 * LocationAssignmentRule and an integer quantity.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class OrderingLocationAssignmentView
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string LocationId { get; set; }

        public string StockId { get; set; }

        public string DeviceId { get; set; }

        public string VendorId { get; set; }

        public string ServiceVendorId { get; set; }

        public LocationAssignmentRule Rule { get; set; }

        public int Quantity { get; set; }
    }
}
