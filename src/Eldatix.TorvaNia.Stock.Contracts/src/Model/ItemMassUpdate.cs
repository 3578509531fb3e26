/*
 * Item fields for one item in a mass update, keyed by Id. Type, status, classification, the flags
 * and the numeric fields are nullable, so an unset value stays distinct from zero or false, and
 * the reference-typed fields such as category, vendor, manufacturer, usage cost and service
 * calibration can likewise be null.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public class ItemMassUpdate
    {
        public string Id { get; set; }
        public ItemType? Type { get; set; }
        public bool? IsQuoted { get; set; }
        public bool? IsSerialized { get; set; }
        public ItemStatus? Status { get; set; }
        public ItemClassification? Classification { get; set; }
        public string GtcClassification { get; set; }
        public string CategoryId { get; set; }
        /// <summary>
        /// Fully qualified to use the UsageCost type from Eldatix.TorvaNia.Stock.
        /// </summary>
        public Eldatix.TorvaNia.Stock.UsageCost UsageCost { get; set; }
        public bool? HasServiceCalibration { get; set; }
        public bool? HasReturnDuringPick { get; set; }
        public ServiceCalibration ServiceCalibration { get; set; }
        public int? PurchasePackageQuantity { get; set; }
        public string VendorId { get; set; }
        public decimal? PricePerPiece { get; set; }
        public string ManufacturerId { get; set; }
        public int? CriticalLevel { get; set; }
        public bool? HasLotNumbersTracking { get; set; }
    }
}
