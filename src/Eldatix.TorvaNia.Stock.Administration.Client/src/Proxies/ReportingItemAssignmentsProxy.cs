/*
 * Flattens one item-to-device assignment for reporting: device and item identity, codes, type,
 * status, category, flags, service data, custom fields, prices, quantity limits, stock counts,
 * units, stock status, stock, vendor, manufacturer and lead times.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;

    public class ReportingItemAssignmentsProxy
    {
        public string Id { get; set; }

        public string Device { get; set; }

        public string DeviceId { get; set; }

        public string ItemId { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public string ItemDescription { get; set; }

        public string OrderCode { get; set; }

        public string ManufacturerOrderCode { get; set; }

        public string ItemType { get; set; }

        public string ItemStatus { get; set; }

        public string ItemCategoryId { get; set; }

        public string ItemCategory { get; set; }

        public bool ItemIsAssembly { get; set; }

        public bool ItemIsSerialized { get; set; }

        public bool ItemIsQuoted { get; set; }

        public bool HasServiceCalibration { get; set; }

        public int? MinQuantityForService { get; set; }

        public string ServiceCode { get; set; }

        public string ServiceType { get; set; }

        public string ServiceVendorId { get; set; }

        public string GLAccount { get; set; }

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }

        /// <summary>
        /// ExtraFields is a string-keyed dictionary of untyped values for data beyond the fixed
        /// properties, and it stays null until assigned.
        /// </summary>
        public IDictionary<string, object> ExtraFields { get; set; }

        /// <summary>
        /// Price, PricePerPiece, GrossPricePerPiece and ServicePrice are each nullable and stored
        /// separately; none is derived from another here.
        /// </summary>
        public decimal? Price { get; set; }

        public decimal? PricePerPiece { get; set; }

        public decimal? GrossPricePerPiece { get; set; }

        public decimal? ServicePrice { get; set; }

        public int? PurchasePackageQuantity { get; set; }

        public int? MinQuantity { get; set; }

        public int MaxQuantity { get; set; }

        public int OrderPoint { get; set; }

        public int? CriticalQuantity { get; set; }

        public bool IsConsignment { get; set; }

        /// <summary>
        /// QuantityInStock is a plain int while the breakdown by condition below is nullable, and
        /// nothing here makes those parts sum to the total.
        /// </summary>
        public int QuantityInStock { get; set; }

        public int? NewQuantity { get; set; }

        public int? UsedQuantity { get; set; }

        public int? RefurbishedQuantity { get; set; }

        public int? PickedQuantity { get; set; }

        public int? ForServiceQuantity { get; set; }

        public int? PurchaseUnitRatio { get; set; }

        public int? DispenseUnitRatio { get; set; }

        public string PurchaseUnit { get; set; }

        public string DispenseUnit { get; set; }

        /// <summary>
        /// MissingToMax, IsOutOfStock and ItemStockStatus are stored values, not computed from the
        /// quantities in this class.
        /// </summary>
        public int MissingToMax { get; set; }

        public bool IsOutOfStock { get; set; }

        public string ItemStockStatus { get; set; }

        public string StockId { get; set; }

        public string StockName { get; set; }

        public string VendorId { get; set; }

        public string ManufacturerId { get; set; }

        public int? LeadTime { get; set; }

        public int? ServiceLeadTime { get; set; }
    }
}
