/*
 * Assignment of an item to a storage location on a device. It holds the item's identifying fields,
 * stock, device and location names, quantities, the location rule, and flags about locking and
 * editing.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemLocationAssignmentForItemView : IAuthorizedViewEntity, IAPItemIdentificationView
    {
        public string Id { get; set; }

        /// <summary>
        /// Returns a new two-element array naming ItemId as an Item and DeviceId as a Device. The
        /// assignment's own Id and LocationId are not included.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(ItemId, typeof(Item)), new AuthorizedViewInfo(DeviceId, typeof(Device)) };
        }

        public string ItemId { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public string ItemDescription { get; set; }

        public ItemType ItemType { get; set; }

        public string StockName { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string LocationId { get; set; }

        public string LocationName { get; set; }

        public int? PackageQuantity { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// MaxQuantity is nullable, so an assignment may have no maximum set, while Quantity reads
        /// 0 when unset.
        /// </summary>
        public int? MaxQuantity { get; set; }

        public LocationAssignmentRule Rule { get; set; }

        public string CategoryId { get; set; }

        public string VendorId { get; set; }

        public string ManufacturerId { get; set; }

        public bool IsDeviceLocked { get; set; }
        public bool IsStorageDeviceEditable { get; set; }
        public bool IsSingleQuantityOnLocation { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
