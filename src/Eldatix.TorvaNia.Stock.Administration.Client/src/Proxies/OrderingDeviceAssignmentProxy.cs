/*
 * Holds one item's ordering setup on a device in a stock: vendors, quantity limits, order point,
 * picked quantity and delivery flags.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public sealed class OrderingDeviceAssignmentProxy
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string DeviceId { get; set; }

        public string StockId { get; set; }

        public string VendorId { get; set; }

        public string ServiceVendorId { get; set; }

        /// <summary>
        /// MinQuantity and PickedQuantity may be null, while MaxQuantity and OrderPoint are plain
        /// ints defaulting to 0; no order between these values is enforced here.
        /// </summary>
        public int? MinQuantity { get; set; }

        public int MaxQuantity { get; set; }

        public int OrderPoint { get; set; }

        public int? PickedQuantity { get; set; }

        public bool IsConsignment { get; set; }

        public bool OrderDirectlyToSatellite { get; set; }
    }
}
