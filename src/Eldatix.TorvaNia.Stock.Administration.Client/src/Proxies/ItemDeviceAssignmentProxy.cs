/*
 * Assigns an item to a device within a stock, with consignment and ordering flags and free-text
 * service add-on information.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ItemDeviceAssignmentProxy
    {
        public string ItemId { get; set; }

        public string StockId { get; set; }

        public string DeviceId { get; set; }

        public bool IsConsignment { get; set; }

        public bool OrderDirectlyToSatellite { get; set; }

        public string ServiceAddonInformation { get; set; }
    }
}
