/*
 * Summarizes the picks of one item. It holds the item's identification and catalog data, its
 * physical location, the number of pieces, an optional total and the ids of the picks involved. It
 * also carries flags for service calibration, assembly and return during pick.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemPicksInfoView : IItemIdentificationView
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public bool HasServiceCalibration { get; set; }
        public string PhysicalLocation { get; set; }
        public int NumberOfPieces { get; set; }
        /// <summary>
        /// TotalNumberOfPieces is nullable while NumberOfPieces is not, so an unknown total stays
        /// null instead of 0.
        /// </summary>
        public int? TotalNumberOfPieces { get; set; }
        public ICollection<string> PickIds { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public bool IsAssembly { get; set; }
        public bool HasReturnDuringPick { get; set; }
    }
}
