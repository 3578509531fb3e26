/*
 * Identifies an item by id, external id, name, description, type, category, vendor and
 * manufacturer, together with its custom field values.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;

    public class ItemIdentificationProxy
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public int? PackageQuantity { get; set; }
        public string CategoryId { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        /// <summary>
        /// IReadOnlyCollection exposes no Add, so values cannot be added through this property; it
        /// may also be null.
        /// </summary>
        public IReadOnlyCollection<ItemCustomFieldValueProxy> CustomFieldValues { get; set; }
    }
}
