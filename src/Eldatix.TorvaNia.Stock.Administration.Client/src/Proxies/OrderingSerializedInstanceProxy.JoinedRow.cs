/*
 * Carries one flat row per serialized instance, with item, vendor, service, stock and device
 * columns plus the instance's serial number and state. GetOrderingSerializedInstancesAsync returns
 * a sequence of these rows.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class OrderingSerializedInstanceProxy
    {
        public string ItemId
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public int? ItemType
        {
            get;
            set;
        }

        public bool IsSerialized
        {
            get;
            set;
        }

        public bool IsAssembly
        {
            get;
            set;
        }

        public string VendorId
        {
            get;
            set;
        }

        public string VendorOrderCode
        {
            get;
            set;
        }

        public int? PurchasePackageQuantity
        {
            get;
            set;
        }

        public string ManufacturerId
        {
            get;
            set;
        }

        public string ManufacturerItemId
        {
            get;
            set;
        }

        /// <summary>
        /// PricePerPiece is non-nullable, so it reads as 0 when unset, while ServicePrice stays
        /// null.
        /// </summary>
        public decimal PricePerPiece
        {
            get;
            set;
        }

        public string ServiceVendorId
        {
            get;
            set;
        }

        public string ServiceCode
        {
            get;
            set;
        }

        public decimal? ServicePrice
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

        /// <summary>
        /// Serial number of the single instance this row stands for. The item columns above repeat
        /// for every instance of the same item.
        /// </summary>
        public string SerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// InstanceStatus and AvailabilityState are free strings, and no set of allowed values is
        /// enforced here.
        /// </summary>
        public string InstanceStatus
        {
            get;
            set;
        }

        public string AvailabilityState
        {
            get;
            set;
        }
    }
}
