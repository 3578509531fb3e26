/*
 * Full view of one item action line. It holds the item's identification and description, flags,
 * device and list ids, quantities, unit and location rule, line reference and number, prices and a
 * deletion flag. It implements IIdentifyableType and IItemIdentificationView but offers no
 * access-check info. Unlike ItemActionQuantityView, it holds one SerialNumber instead of a
 * collection.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionView : IIdentifyableType, IItemIdentificationView
    {
        public String ItemName { get; set; }
        public string Id { get; set; }
        public String ItemId { get; set; }
        public String ItemExternalId { get; set; }
        public String Description { get; set; }
        public ItemType ItemType { get; set; }
        public Nullable<Int32> PackageQuantity { get; set; }
        public String OwnCategory { get; set; }
        public String OrderCode { get; set; }
        public String ServiceCode { get; set; }
        public String BarCode { get; set; }
        public String SerialNumber { get; set; }
        public Boolean IsSerialized { get; set; }
        public Boolean IsAssembly { get; set; }
        public Boolean IsOverstockingAllowed { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public String DeviceId { get; set; }
        public String ItemActionListId { get; set; }
        /// <summary>
        /// Only TotalQuantity is a plain int. The other quantities and Version are nullable, so
        /// null marks a value not supplied, kept apart from 0.
        /// </summary>
        public Int32 TotalQuantity { get; set; }
        public Nullable<Int32> AvailableQuantity { get; set; }
        public Nullable<Int32> ReceivedQuantity { get; set; }
        public Nullable<Int32> NotReceivedQuantity { get; set; }
        public Nullable<Int32> RestockedQuantity { get; set; }
        public Nullable<Int32> Version { get; set; }
        public QuantityUnits Units { get; set; }
        public Nullable<LocationAssignmentRule> Rule { get; set; }
        public String LineReference { get; set; }
        public Nullable<Int32> LineNumber { get; set; }
        public Boolean HasLotNumbersTracking { get; set; }
        /// <summary>
        /// The three price fields are nullable decimals and are not computed from one another here.
        /// </summary>
        public Nullable<Decimal> TotalPrice { get; set; }
        public Nullable<Decimal> PurchaseTotalPrice { get; set; }
        public Nullable<Decimal> PurchaseTotalGrossPrice { get; set; }
        /// <summary>
        /// IsDeleted is carried as data; nothing in this class filters on it.
        /// </summary>
        public Boolean IsDeleted { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public DateTimeOffset? RequestedDeliveryDate { get; set; }
    }
}
