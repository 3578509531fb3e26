/*
 * Represents one item overview row tied to an item and a device. It combines the item's identity,
 * device and assignment ids, order and stock figures, vendor and manufacturer codes, statuses,
 * classifications and custom field values. The new, used, refurbished and picked quantities and
 * MaxQuantity come from the OverviewQuantity base, while OrderPoint, MissingToMax and
 * ItemQuantityValue are declared here. The class fulfils IAuthorizedViewEntity, IItemOverview and
 * IAPItemIdentificationView at once, so renaming a property can break any of those contracts.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ItemOverview : OverviewQuantity, IAuthorizedViewEntity, IItemOverview, IAPItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        /// <summary>
        /// The matching criterion in ItemOverviewFilter is an OperatorFilterValue, which pairs an
        /// integer with a ComparisonOperator.
        /// </summary>
        public int? ItemCriticalLevel { get; set; }
        public bool IsFromExternalSource { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string ItemDeviceAssignmentId { get; set; }
        public int? ForServiceQuantity { get; set; }
        public int? ExpectedFromOrders { get; set; }
        public int? NumberOfLocations { get; set; }
        public int? PackageQuantity { get; set; }
        public int OrderPoint { get; set; }
        public int? MinQuantity { get; set; }
        public bool? IsConsignment { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public int NumberOfActiveOrders { get; set; }
        public DateTimeOffset? ExpectedDate { get; set; }
        public OrderItemState OrderItemState { get; set; }
        public int MissingToMax { get; set; }
        public ItemQuantityState ItemQuantityState { get; set; }
        public int ItemQuantityValue { get; set; }
        public string VendorId { get; set; }
        public string BarCode { get; set; }
        public string OrderCode { get; set; }
        public string ManufacturerId { get; set; }
        public ItemStatus ItemStatus { get; set; }
        public string CategoryId { get; set; }
        public ItemClassification ItemClassification { get; set; }
        public string GtcClassification { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public bool IsQuoted { get; set; }
        public bool IsAssembly { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsServiced { get; set; }

        /// <summary>
        /// Authorization uses ItemId with the Item type, not the row's own Id, so a row whose Id
        /// differs from its item is still checked against the item.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.ItemId, typeof(Item))
            };
        }

        public int Level { get; set; }

        public bool HasLotNumbersTracking { get; set; }
    }
}
