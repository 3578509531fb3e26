/*
 * Represents an item record with a Version counter, identity and classification, vendor and
 * manufacturer sub-objects, service and value-added service data, usage cost, units and custom
 * fields.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;

    public class ItemProxy
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Version is an int that defaults to 0 unless set.
        /// </summary>
        public int Version { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public string Source { get; set; }
        public string Classification { get; set; }
        public string CategoryId { get; set; }
        public string GtcClassification { get; set; }
        public int? PackageQuantity { get; set; }
        public bool IsQuoted { get; set; }
        public int? CriticalLevel { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsAssembly { get; set; }
        public string AlternativeItemId { get; set; }
        public VendorItemProxy VendorItem { get; set; }
        public ManufacturerItemProxy ManufacturerItem { get; set; }
        public bool HasServiceCalibration { get; set; }
        /// <summary>
        /// ServiceCalibration and ValueAddedServices are virtual, so subclasses can override them;
        /// the other properties cannot be overridden.
        /// </summary>
        public virtual ServiceCalibrationProxy ServiceCalibration { get; set; }
        public bool HasValueAddedServices { get; set; }
        public virtual ValueAddedServicesProxy ValueAddedServices { get; set; }
        public UsageCostProxy UsageCost { get; set; }
        public QuantityUnitsProxy Units { get; set; }
        /// <summary>
        /// Three fixed custom field slots exist next to the CustomFieldValues collection below, and
        /// the two are not linked here.
        /// </summary>
        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        /// <summary>
        /// Unlike ItemInfoProxy, this uses a mutable ICollection of the base value type, which has
        /// no Id or Name.
        /// </summary>
        public ICollection<ItemCustomFieldValueBaseProxy> CustomFieldValues { get; set; }
        public bool HasSpecialHandling { get; set; }
        public bool HasLotNumbersTracking { get; set; }
    }
}
