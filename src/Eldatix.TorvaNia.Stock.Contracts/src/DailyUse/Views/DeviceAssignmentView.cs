/*
 * Flat view of an item assigned to a device. It combines the item's identification, status and
 * tracking flags with stock levels such as minimum, maximum, order point and physical quantity. It
 * is both an IItemIdentificationView and an IAuthorizedViewEntity, and authorization is keyed on
 * the item, not on Id.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class DeviceAssignmentView : IAuthorizedViewEntity, IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public string ItemName { get; set; }
        public ItemStatus ItemStatus { get; set; }
        public ItemType ItemType { get; set; }
        public string Description { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsAssembly { get; set; }
        public bool HasLotNumbersTracking { get; set; }
        public bool HasSpecialHandling { get; set; }
        /// <summary>
        /// MaxQuantity and OrderPoint are plain ints that read 0 when unset, whereas MinQuantity is
        /// nullable, so a missing minimum stays distinct from 0.
        /// </summary>
        public int MaxQuantity { get; set; }
        public int? MinQuantity { get; set; }
        public int OrderPoint { get; set; }
        public int Locations { get; set; }
        public int PhysicalQuantity { get; set; }
        public bool IsRestockWithoutOrderAllowed { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }

        /// <summary>
        /// Returns a single AuthorizedViewInfo for ItemId, typed as Item.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };
    }
}
