/*
 * Records a quantity of one item held at a location in a stock and device, with vendor ids and
 * condition flags.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public sealed class OrderingLocationAssignmentProxy
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string LocationId { get; set; }

        public string StockId { get; set; }

        public string DeviceId { get; set; }

        public string VendorId { get; set; }

        public string ServiceVendorId { get; set; }

        /// <summary>
        /// Quantity is a non-nullable int that defaults to 0.
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// The four condition flags are independent bools, so any number of them may be true at
        /// once.
        /// </summary>
        public bool IsForService { get; set; }

        public bool IsUsed { get; set; }

        public bool IsRefurbished { get; set; }

        public bool IsNew { get; set; }
    }
}
