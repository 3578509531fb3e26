/*
 * Holds a device's id, name, stock id, a cloud flag and free-text description and physical
 * location.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class DeviceProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StockId { get; set; }
        public bool IsCloud { get; set; }
        public string Description { get; set; }
        public string PhysicalLocation { get; set; }
    }
}
