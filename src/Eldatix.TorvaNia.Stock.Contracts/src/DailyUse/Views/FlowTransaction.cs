/*
 * Sealed record of one stock movement line for an item. It holds the item's identification and
 * catalog data, the location involved, its lot number and quantity, and that location's assignment
 * rule. Its Type is a plain string, not an enum, so any value passes through unchanged.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public sealed class FlowTransaction : IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemExternalId { get; set; }
        public string Description { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public ICollection<Domain.Model.CustomFieldValueView> CustomFieldValues { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public string LotNumber { get; set; }
        public string LocationName { get; set; }
        public string LocationId { get; set; }
        public int Quantity { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// LocationRule is nullable; null means no rule was supplied.
        /// </summary>
        public LocationAssignmentRule? LocationRule { get; set; }

        public bool IsAssembly { get; set; }
        public bool IsSerialized { get; set; }
    }
}
