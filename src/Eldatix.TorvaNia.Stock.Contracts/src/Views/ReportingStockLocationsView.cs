/*
 * Flat reporting row for one stock location: its stock, device, storage module and storage device,
 * the physical quantities and last inventory time, and the item assigned there with its units,
 * prices, service and lot data. Like ReportingItemAssignmentView it holds three fixed custom
 * fields plus an ExtraFields dictionary and is marked with IExtraFieldsType and
 * ILegacyCustomFieldValuesType.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ReportingStockLocationsView : IExtraFieldsType, ILegacyCustomFieldValuesType
    {
        public string Id { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string LocationName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string StorageModuleId { get; set; }
        public string StorageModule { get; set; }
        /// <summary>
        /// Nullable flags, so a row can leave open whether the location is cloud-based or has items
        /// assigned.
        /// </summary>
        public bool? IsCloud { get; set; }
        public bool? HasItemsAssigned { get; set; }
        public int? PhysicalMaxQuantity { get; set; }
        public int? PhysicalQuantity { get; set; }
        public DateTimeOffset? LastInventory { get; set; }
        public DateTimeOffset? LastInventoryLocal { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public IEnumerable<TranslationUnit> ItemDescriptionTranslations { get; set; }
        /// <summary>
        /// Text here, unlike the nullable LocationAssignmentRule value on AdjustItem.
        /// </summary>
        public string ItemLocationRule { get; set; }

        public int? PurchaseUnitRatio { get; set; }
        public int? DispenseUnitRatio { get; set; }
        public string PurchaseUnit { get; set; }
        public string DispenseUnit { get; set; }

        public int? PurchasePackageQuantity { get; set; }
        public decimal? PricePerPiece { get; set; }
        public decimal? GrossPricePerPiece { get; set; }
        public string StorageDeviceId { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageDeviceType { get; set; }
        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        public IDictionary<string, object> ExtraFields { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerItemId { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceType { get; set; }
        public string ServiceVendorId { get; set; }
        public int? MinQuantityForService { get; set; }
        public decimal? ServicePrice { get; set; }

        public string OrderCode { get; set; }
        public string LotNumber { get; set; }
        public int? LeadTime { get; set; }
        public int? ServiceLeadTime { get; set; }
    }
}
