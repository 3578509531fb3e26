/*
 * Describes a quantity of an item at a device, with its unit and a user name; Quantity is a
 * decimal.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class NotificationProxy
    {
        public string ItemId { get; set; }
        public string DeviceId { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string UserName { get; set; }
    }
}
