/*
 * Read-only identification data for an item in administration, referring to category, vendor and
 * manufacturer by id; only the custom field values can also be set.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public interface IAPItemIdentificationView
    {
        string ItemExternalId { get; }
        string ItemName { get; }
        string ItemDescription { get; }
        ItemType ItemType { get; }
        int? PackageQuantity { get; }
        string CategoryId { get; }
        string VendorId { get; }
        string ManufacturerId { get; }
        ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
