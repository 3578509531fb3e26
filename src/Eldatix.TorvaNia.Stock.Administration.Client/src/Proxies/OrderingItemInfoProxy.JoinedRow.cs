/*
 * Carries one flat row of item, vendor and service-vendor data for ordering, as returned by
 * GetOrderingItemsInfoAsync. It has no stock, device or location columns.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class OrderingItemInfoProxy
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

        /// <summary>
        /// IsSerialized and IsAssembly are non-nullable, so an unset value reads as false.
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
        /// An unset PricePerPiece reads as 0, while the nullable ServicePrice stays null.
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

        /// <summary>
        /// This quantity is nullable and exists only on the item row, not on the device or location
        /// assignment rows.
        /// </summary>
        public int? MinQuantityForService
        {
            get;
            set;
        }
    }
}
