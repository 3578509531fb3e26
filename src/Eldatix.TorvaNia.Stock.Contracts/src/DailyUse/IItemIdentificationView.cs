/*
 * Read-only item identification data for daily use. Unlike the administration view, it gives
 * category, vendor and manufacturer as plain strings and adds order, service and bar codes; only
 * the custom field values can be set.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public interface IItemIdentificationView
    {
        string ItemExternalId { get; }
        string ItemName { get; }
        string Description { get; }
        ItemType ItemType { get; }
        int? PackageQuantity { get; }
        string OwnCategory { get; }
        string Vendor { get; }
        string Manufacturer { get; }
        string OrderCode { get; }
        string ServiceCode { get; }
        string BarCode { get; }
        ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
