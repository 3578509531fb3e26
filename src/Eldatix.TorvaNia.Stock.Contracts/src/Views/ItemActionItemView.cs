/*
 * Item line of an item action as shown to the client: the item's identifying and descriptive
 * fields, serials, flags and four quantities. It implements IItemIdentificationView but not
 * IAuthorizedViewEntity, so it offers no GetAuthorizedViewInfo.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionItemView : IItemIdentificationView
    {
        public String Id { get; set; }
        public String ItemId { get; set; }
        public String ItemExternalId { get; set; }
        public ItemType ItemType { get; set; }
        public Nullable<Int32> PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public ICollection<String> SerialNumbers { get; set; }
        public String Description { get; set; }
        public String OrderCode { get; set; }
        public String BarCode { get; set; }
        public String ServiceCode { get; set; }
        public String ItemName { get; set; }
        /// <summary>
        /// The four quantities are stored independently. Nothing here derives RemainingQuantity
        /// from TotalQuantity and PickedQuantity, so whoever fills the view must keep them
        /// consistent.
        /// </summary>
        public Int32 TotalQuantity { get; set; }
        public Int32 PickedQuantity { get; set; }
        public Int32 RemainingQuantity { get; set; }
        public Int32 AvailableQuantity { get; set; }
        /// <summary>
        /// Nullable, so a line may have no unit.
        /// </summary>
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public Boolean IsSerialized { get; set; }
        public Boolean IsAssembly { get; set; }
    }
}
