/*
 * Carries one flat row of stock and device details with contact data, as returned by
 * GetOrderingDevicesInfoAsync.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class OrderingDeviceInfoProxy
    {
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

        /// <summary>
        /// Being nullable, this flag has three states, and null means no value was set.
        /// </summary>
        public bool? IsCloud
        {
            get;
            set;
        }

        public string ContactPersonName
        {
            get;
            set;
        }

        public string ContactPhone
        {
            get;
            set;
        }

        public string ManufacturerId
        {
            get;
            set;
        }
    }
}
