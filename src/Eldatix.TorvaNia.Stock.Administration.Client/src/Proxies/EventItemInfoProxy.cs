/*
 * Flattens an item's details into one sealed object: identity, category, classification flags,
 * vendor and service data, prices, lead times, purchase unit and custom field values.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using Domain.Model;
    using Domain.Model.Lookups;

    public sealed class EventItemInfoProxy
    {
        public string Id { get; set; }

        /// <summary>
        /// ItemType is a plain int rather than an enum, so any value is accepted here.
        /// </summary>
        public int ItemType { get; set; }

        public string ManufacturerId { get; set; }

        public string ManufacturerItemId { get; set; }

        public string CategoryId { get; set; }

        public string CategoryName { get; set; }

        public string CategoryPath { get; set; }

        public string ItemOwnClassification { get; set; }

        public bool IsSerialized { get; set; }

        public bool IsAssembly { get; set; }

        public bool IsQuoted { get; set; }

        public bool HasLotNumbersTracking { get; set; }

        public string VendorId { get; set; }

        public string ServiceVendorId { get; set; }

        public string ServiceCode { get; set; }

        public decimal? ServicePrice { get; set; }

        public int? PurchasePackageQuantity { get; set; }

        public int? MinQuantityForService { get; set; }

        /// <summary>
        /// Both lead times are whole days as nullable ints; null differs from 0.
        /// </summary>
        public int? LeadTimeInDays { get; set; }

        public int? ServiceLeadTimeInDays { get; set; }

        public string InstanceLotNumber { get; set; }

        public decimal? PricePerPiece { get; set; }
        
        public decimal? GrossPricePerPiece { get; set; }

        /// <summary>
        /// PurchaseUnit is a nullable UnitOfMeasure, so it may be null when no unit is set.
        /// </summary>
        public UnitOfMeasure? PurchaseUnit { get; set; }

        /// <summary>
        /// A plain array that stays null until assigned.
        /// </summary>
        public CustomFieldValueView[] CustomFieldValues { get; set; }
    }
}
