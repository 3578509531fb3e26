/*
 * Flat reporting row for one item assigned to a device, joining item, category, service, price and
 * stock data into a single record. Item type, status and stock status are carried as text rather
 * than enums, and the row holds both three fixed custom fields and an ExtraFields dictionary,
 * marked with IExtraFieldsType and ILegacyCustomFieldValuesType.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ReportingItemAssignmentView : IExtraFieldsType, ILegacyCustomFieldValuesType
    {
        public string Id { get; set; }

        public string Device { get; set; }
        public string DeviceId { get; set; }

        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// Description translations of the item, one TranslationUnit per entry.
        /// </summary>
        public IEnumerable<TranslationUnit> ItemDescriptionTranslations { get; set; }
        public string OrderCode { get; set; }
        public string ManufacturerOrderCode { get; set; }

        /// <summary>
        /// Strings rather than lookup enums; ItemItemType.GetText yields text of this form from a
        /// numeric type, e.g. 2 gives Durable.
        /// </summary>
        public string ItemType { get; set; }
        public string ItemStatus { get; set; }
        public string ItemCategoryId { get; set; }
        public string ItemCategory { get; set; }

        public bool ItemIsAssembly { get; set; }
        public bool ItemIsSerialized { get; set; }
        public bool ItemIsQuoted { get; set; }
        
        public bool HasServiceCalibration { get; set; }
        public int? MinQuantityForService { get; set; }
        public string ServiceVendorId { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceType { get; set; }
        public string GLAccount { get; set; }
        
        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        /// <summary>
        /// Open-ended fields beyond the three custom field columns, keyed by name.
        /// </summary>
        public IDictionary<string, object> ExtraFields { get; set; }

        public decimal? Price { get; set; }
        public decimal? PricePerPiece { get; set; }
        public decimal? GrossPricePerPiece { get; set; }
        public decimal? ServicePrice { get; set; }
        public int? PurchasePackageQuantity { get; set; }
        /// <summary>
        /// MinQuantity is nullable while MaxQuantity and OrderPoint are not, so an unset maximum or
        /// order point reads as zero.
        /// </summary>
        public int? MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        public int OrderPoint { get; set; }
        public int? CriticalQuantity { get; set; }
        public bool IsConsignment { get; set; }
        public int QuantityInStock { get; set; }
        
        /// <summary>
        /// The breakdown quantities and unit ratios are nullable, so a missing value stays null
        /// rather than zero.
        /// </summary>
        public int? NewQuantity { get; set; }
        public int? UsedQuantity { get; set; }
        public int? RefurbishedQuantity { get; set; }
        public int? PickedQuantity { get; set; }
        public int? ForServiceQuantity { get; set; }
        public int? PurchaseUnitRatio { get; set; }
        public int? DispenseUnitRatio { get; set; }
        public string PurchaseUnit { get; set; }
        public string DispenseUnit { get; set; }
        public int MissingToMax { get; set; }
        public bool IsOutOfStock { get; set; }
        public string ItemStockStatus { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        /// <summary>
        /// Lead times are nullable and carry no unit in this type.
        /// </summary>
        public int? LeadTime { get; set; }
        public int? ServiceLeadTime { get; set; }
    }
}
