/*
 * Quantity line of an item action list: the item's identifying and descriptive fields, handling
 * flags, serial and lot data, and five separate quantities. It implements IItemIdentificationView
 * only, and ItemActionScrapQuantityView extends it with a reason.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionQuantityView : IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemActionListId { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string OrderCode { get; set; }
        public string BarCode { get; set; }
        public string ServiceCode { get; set; }
        public bool IsSerialized { get; set; }
        public ICollection<string> SerialNumbers { get; set; }
        public bool IsAssembly { get; set; }
        public bool IsOverstockingAllowed { get; set; }
        public bool HasLotNumbersTracking { get; set; }
        public bool HasSpecialHandling { get; set; }
        /// <summary>
        /// The five quantities are independent ints that read 0 when unset; nothing here computes
        /// one from another.
        /// </summary>
        public int TotalQuantity { get; set; }
        public int AvailableQuantity { get; set; }
        public int RestockedQuantity { get; set; }
        public int ReceivedQuantity { get; set; }
        public int NotReceivedQuantity { get; set; }
        public QuantityUnits Units { get; set; }
        /// <summary>
        /// Rule and InstanceStatus are nullable, unlike Units, so a line can carry no rule or no
        /// instance status.
        /// </summary>
        public LocationAssignmentRule? Rule { get; set; }
        public SerializedInstanceStatus? InstanceStatus { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public string LotNumber { get; set; }
        /// <summary>
        /// LineNo is a plain int and reads 0 when unset.
        /// </summary>
        public int LineNo { get; set; }
        public DateTimeOffset? RequestedDeliveryDate { get; set; }
    }
}
