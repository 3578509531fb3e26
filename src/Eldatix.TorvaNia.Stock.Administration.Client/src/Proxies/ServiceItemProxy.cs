/*
 * Carries one service-related item with its identity, type, serialization flag, price, vendor,
 * status, service vendor, code and price, plus dispense and purchase unit ratios.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ServiceItemProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string ExternalId
        {
            get;
            set;
        }

        public string Name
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
        /// IsSerialized, HasServiceCalibration and PricePerPiece are non-nullable and read as false
        /// or 0 when unset. ServicePrice and the unit ratios stay null.
        /// </summary>
        public bool IsSerialized
        {
            get;
            set;
        }

        public decimal PricePerPiece
        {
            get;
            set;
        }

        public string VendorId
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public bool HasServiceCalibration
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
        /// Each ratio is paired with the unit string that follows it, and the two are set
        /// independently.
        /// </summary>
        public int? DispenseUnitRatio
        {
            get;
            set;
        }

        public string DispenseUnit
        {
            get;
            set;
        }

        public int? PurchaseUnitRatio
        {
            get;
            set;
        }

        public string PurchaseUnit
        {
            get;
            set;
        }
    }
}
