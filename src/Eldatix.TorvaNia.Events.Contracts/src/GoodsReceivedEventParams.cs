/*
 * Input for CreateGoodsReceivedEvent, which records only the change in received quantity on an
 * order line. ReceivedQuantity minus OldReceivedQuantity becomes the event's Quantity, and an
 * unchanged value means nothing is inserted. All other members are copied straight into the
 * GoodsReceivedEvent, with ItemIsSerialized under the name IsSerialized. The custom field pair is
 * turned into ExtraFields and legacy fields.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Events.Contracts
{
    public class GoodsReceivedEventParams : IPurchasePropertiesEvent
    {
        /// <summary>
        /// Earlier received amount. For example, 10 here and 12 in ReceivedQuantity gives an event
        /// Quantity of 2, while 12 and 10 gives -2, because no sign check is made.
        /// </summary>
        public int OldReceivedQuantity { get; set; }
        /// <summary>
        /// If this equals OldReceivedQuantity, the creator returns before building an event.
        /// </summary>
        public int ReceivedQuantity { get; set; }

        public string UnitOfMeasure { get; set; }
        public string PurchaseUnitOfMeasure { get; set; }
        public decimal? PurchasedQuantity { get; set; }

        public string ServiceType { get; set; }
        public string AcquisitionType { get; set; }

        public string OrderId { get; set; }
        public string OrderCode { get; set; }
        public string OrderReference { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }

        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public IEnumerable<TranslationUnit> ItemTranslations { get; set; }
        public int? ItemType { get; set; }
        public string ItemTypeText { get; set; }
        public string ItemOwnClassification { get; set; }
        public string GLAccount { get; set; }
        /// <summary>
        /// Copied to the event as IsSerialized.
        /// </summary>
        public bool ItemIsSerialized { get; set; }
        public string SerialNumber { get; set; }

        public string VendorId { get; set; }
        public string VendorBusinessId { get; set; }
        public string VendorName { get; set; }
        public int? PurchasePackageQuantity { get; set; }

        public string ManufacturerId { get; set; }
        public string ManufacturerBusinessId { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerItemId { get; set; }

        /// <summary>
        /// Non-nullable, unlike the purchase totals that follow; copied as given.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public string PurchaseCurrency { get; set; }
        public string PurchaseCurrencyPosition { get; set; }

        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryPath { get; set; }

        /// <summary>
        /// Copied to the event's IsConsignment; the scrap parameters carry IsAssembly instead.
        /// </summary>
        public bool IsConsignment { get; set; }
        public string Currency { get; set; }
        public string CurrencyPosition { get; set; }
        public string ServiceVendorId { get; set; }
        public string ServiceVendorBusinessId { get; set; }
        public string ServiceVendorName { get; set; }
        public string ServiceCode { get; set; }
        public string LineReference { get; set; }
        public int? LeadTimeInDays { get; set; }
        public int? ServiceLeadTimeInDays { get; set; }
        public decimal? ServicePrice { get; set; }
        public int? MinQuantityForService { get; set; }
        /// <summary>
        /// Copied into the event's LotNumber; the cancel parameters have no such member.
        /// </summary>
        public string LotNumber { get; set; }
        public decimal? PurchasePricePerPiece2 { get; set; }
        public decimal? PurchaseGrossPricePerPiece2 { get; set; }
        public string PurchaseCurrency2 { get; set; }
        public string PurchaseCurrencyPosition2 { get; set; }
        public string PurchaseUnitOfMeasure2 { get; set; }
        /// <summary>
        /// Read together with CustomFields, both for ExtraFields and for FillLegacyCustomFields.
        /// </summary>
        public IEnumerable<CustomFieldValueView> ItemCustomFieldValues { get; set; }
        public IReadOnlyDictionary<string, CustomFieldView> CustomFields { get; set; }
    }
}
