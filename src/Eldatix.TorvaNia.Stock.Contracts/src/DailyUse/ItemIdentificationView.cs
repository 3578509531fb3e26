/*
 * Flat view that identifies an item by external id, name, description and type along with its
 * category, vendor, manufacturer, order, service and bar codes as text, and implements
 * IItemIdentificationView so it can be passed where that interface is expected.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class ItemIdentificationView: IItemIdentificationView
    {
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public ItemType ItemType { get; set; }
        /// <summary>
        /// Nullable, so a missing package quantity stays distinct from zero.
        /// </summary>
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
