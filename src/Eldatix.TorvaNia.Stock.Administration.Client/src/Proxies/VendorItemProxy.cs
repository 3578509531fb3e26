/*
 * Carries one vendor's ordering data for an item: order code, price, bar code, package quantity
 * and lead time.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class VendorItemProxy
    {
        public string VendorId
        {
            get;
            set;
        }

        public string OrderCode
        {
            get;
            set;
        }

        public decimal? PricePerPiece
        {
            get;
            set;
        }

        public string BarCode
        {
            get;
            set;
        }

        public int? PurchasePackageQuantity
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the bare int lead times on the reporting rows, this lead time carries its own
        /// units.
        /// </summary>
        public TimePeriodProxy LeadTime
        {
            get;
            set;
        }
    }
}
