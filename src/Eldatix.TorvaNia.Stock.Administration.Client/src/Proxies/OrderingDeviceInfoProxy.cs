/*
 * Describes a device together with its stock and that stock's central stock, by id and by name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public sealed class OrderingDeviceInfoProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string StockId { get; set; }

        public string StockName { get; set; }

        public string StockCentralId { get; set; }

        public string StockCentralName { get; set; }

        /// <summary>
        /// The satellite and central flags are two independent bools, so nothing here stops both
        /// from being true.
        /// </summary>
        public bool IsSatelliteStock { get; set; }

        public bool IsCentralStock { get; set; }
    }
}
