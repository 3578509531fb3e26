/*
 * Summarises one item on a pick list with the identification fields of the Contracts.DailyUse
 * IItemIdentificationView interface, plus the requested and the available quantity.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public class PickListSummaryView : Eldatix.TorvaNia.Stock.Contracts.DailyUse.IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        /// <summary>
        /// Quantity and AvailableQuantity are non-nullable, unlike PackageQuantity, so an unset
        /// value reads as zero.
        /// </summary>
        public int Quantity { get; set; }
        public int AvailableQuantity { get; set; }
        public int? PackageQuantity { get; set; }
        public ItemType ItemType { get; set; }
    }
}
