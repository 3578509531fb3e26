/*
 * Carries one flat row per location assignment, joining stock, device, location, item, vendor and
 * service columns. Both GetOrderingLocationAssignmentsAsync and
 * GetOrderingLocationAssignmentForServiceAsync return this same shape, so one row type serves both
 * the vendor and the service-vendor filter.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class OrderingLocationAssignmentProxy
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

        public string LocationId
        {
            get;
            set;
        }

        public string LocationName
        {
            get;
            set;
        }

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

        /// <summary>
        /// IsSerialized and IsAssembly default to false when no value is assigned, unlike the
        /// nullable ItemType above.
        /// </summary>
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

        /// <summary>
        /// MinQuantity and MaxQuantity are int? here, whereas OrderingDeviceAssignmentProxy keeps
        /// them as strings. Mapping between the two needs a parse or format step.
        /// </summary>
        public int? MinQuantity
        {
            get;
            set;
        }

        public int? MaxQuantity
        {
            get;
            set;
        }

        public string BackupLocation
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

        /// <summary>
        /// OrderCode is a separate string from VendorOrderCode. Nothing here ties or copies one to
        /// the other.
        /// </summary>
        public string OrderCode
        {
            get;
            set;
        }
    }
}
