/*
 * Carries one service list entry, linking a vendor to a stock and a device by id and name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ServiceListProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string VendorId
        {
            get;
            set;
        }

        public string VendorName
        {
            get;
            set;
        }

        public string StockId
        {
            get;
            set;
        }

        public string StockName
        {
            get;
            set;
        }

        public string DeviceId
        {
            get;
            set;
        }

        public string DeviceName
        {
            get;
            set;
        }
    }
}
