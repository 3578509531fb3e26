/*
 * Item-centred row for assignment lists. Its Id sits beside the item's external id, name, type,
 * vendor and manufacturer items, category, serial tracking, package quantity, units, custom fields
 * and service calibration.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationAsssigmentForListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public ItemType Type { get; set; }
        public string Description { get; set; }
        public VendorItem VendorItem { get; set; }
        public ManufacturerItem ManufacturerItem { get; set; }
        public ItemCategory Category { get; set; }
        public bool IsSerialized { get; set; }
        public int PackageQuantity { get; set; }
        public QuantityUnits Units { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public ServiceCalibration ServiceCalibration { get; set; }

        /// <summary>
        /// Pairs the row's own Id with the Item type.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(Id, typeof(Item)) };
    }
}
