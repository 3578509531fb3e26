/*
 * Collects an item's data for ordering: identity and classification, state and kind flags, vendor
 * and manufacturer, package quantities, prices, codes, dispense and purchase units with ratios,
 * service and VAS details, and custom field values.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;
    using Domain.Model.Lookups;

    public sealed class OrderingItemInfoProxy
    {
        public string Id { get; set; }

        public string ExternalId { get; set; }

        public string Name { get; set; }

        public string Classification { get; set; }

        public string GtcClassification { get; set; }

        public string CategoryId { get; set; }

        public bool IsDurable { get; set; }

        /// <summary>
        /// IsReleasedOrPhaseIn and IsOutgoingOrPhaseOut are separate bools, each set independently
        /// of the other.
        /// </summary>
        public bool IsReleasedOrPhaseIn { get; set; }

        public bool IsOutgoingOrPhaseOut { get; set; }

        public bool IsAssembly { get; set; }

        public bool IsQuoted { get; set; }

        public bool IsSerialized { get; set; }

        public bool HasServiceCalibration { get; set; }

        public string VendorId { get; set; }

        public string ManufacturerId { get; set; }

        public int? DispensePackageQuantity { get; set; }

        public int? PurchasePackageQuantity { get; set; }

        /// <summary>
        /// Both prices are nullable decimals, so null differs from 0.
        /// </summary>
        public decimal? PricePerPiece { get; set; }
        
        public decimal? GrossPricePerPiece { get; set; }

        public string OrderCode { get; set; }

        public string ManufacturerOrderCode { get; set; }

        public string BarCode { get; set; }

        /// <summary>
        /// Units are nullable UnitOfMeasure values rather than the strings used in ItemInfoProxy,
        /// and each is paired with its own nullable ratio.
        /// </summary>
        public UnitOfMeasure? DispenseUnit { get; set; }

        public int? DispenseUnitRatio { get; set; }

        public UnitOfMeasure? PurchaseUnit { get; set; }

        public int? PurchaseUnitRatio { get; set; }

        public string ServiceCode { get; set; }

        public decimal? ServicePrice { get; set; }

        public int? MinQuantityForService { get; set; }

        /// <summary>
        /// The VAS fields are plain strings kept next to HasValueAddedServices rather than in a
        /// nested object.
        /// </summary>
        public bool HasValueAddedServices { get; set; }

        public string VASCode { get; set; }

        public string VASTypeCode { get; set; }

        public string VASContent { get; set; }

        /// <summary>
        /// Mutable collection of base custom field values that stays null until assigned.
        /// </summary>
        public ICollection<ItemCustomFieldValueBaseProxy> CustomFieldValues { get; set; }
    }
}
