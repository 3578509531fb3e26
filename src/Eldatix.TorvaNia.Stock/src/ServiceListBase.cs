/*
 * Abstract base for service lists, storing the vendor, the stock and the device each as a string
 * id with a name held beside it.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public abstract class ServiceListBase : Entity
    {
        public string VendorId { get; set; }

        public string VendorName { get; set; }

        public string StockId { get; set; }

        public string StockName { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }
    }
}
