using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Vendor data of an item: vendor, order code, prices, package and lead time.
    /// </summary>
    public class VendorItem
    {
        public string VendorId { get; set; }
        public string VendorName { get; set; }
        public string VendorExternalId { get; set; }
        public string OrderCode { get; set; }
        public string BarCode { get; set; }
        public decimal? PricePerPiece { get; set; }
        public decimal? GrossPricePerPiece { get; set; }
        public int? PurchasePackageQuantity { get; set; }
        public Dimension PackageDimension { get; set; }
        public TimePeriod LeadTime { get; set; }
    }
}
