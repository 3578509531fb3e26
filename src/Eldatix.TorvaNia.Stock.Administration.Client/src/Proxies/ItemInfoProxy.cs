/*
 * Gathers the details of one item: identity, a collection of descriptions, codes, category,
 * prices, vendor and manufacturer, type and status, lead time, units, and optional service
 * calibration and value-added services.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;
    using Domain.Model;
    using Domain.Model.Lookups;

    public class ItemInfoProxy
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public IReadOnlyCollection<TranslationProxy> Descriptions { get; set; }
        public string OrderCode { get; set; }
        public string BarCode { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryPath { get; set; }
        public string GLAccount { get; set; }
        public IReadOnlyCollection<ItemCustomFieldValueProxy> CustomFieldValues { get; set; }
        /// <summary>
        /// PricePerPiece is a non-nullable decimal and so defaults to 0, while GrossPricePerPiece
        /// is nullable and may be null.
        /// </summary>
        public decimal PricePerPiece { get; set; }
        public decimal? GrossPricePerPiece { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerOrderCode { get; set; }
        public string ItemTypeText { get; set; }
        public int? ItemType { get; set; }
        public string ItemOwnClassification { get; set; }
        public bool IsAssembly { get; set; }
        public bool IsSerialized { get; set; }
        public bool? IsQuoted { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Lead time is split into a number and a TimeUnits value, and both are nullable, so one
        /// can be set without the other.
        /// </summary>
        public int? LeadTimeValue { get; set; }
        public TimeUnits? LeadTimeUnits { get; set; }
        /// <summary>
        /// Each unit pairs a nullable ratio with a unit name; nothing here checks the ratios for
        /// zero or negative values.
        /// </summary>
        public int? DispenseUnitRatio { get; set; }
        public string DispenseUnit { get; set; }
        public int? PurchaseUnitRatio { get; set; }
        public string PurchaseUnit { get; set; }
        /// <summary>
        /// The two Has flags are plain bools stored apart from the ServiceCalibration and
        /// ValueAddedServices objects, and nothing here keeps each flag in step with its object.
        /// </summary>
        public bool HasServiceCalibration { get; set; }
        public ServiceCalibrationInfoProxy ServiceCalibration { get; set; }
        public bool HasValueAddedServices { get; set; }
        public ValueAddedServices ValueAddedServices { get; set; }
    }
}
