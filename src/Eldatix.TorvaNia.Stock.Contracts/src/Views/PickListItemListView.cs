/*
 * One item line of a pick list: the quantity requested for picking and the quantity picked, plus
 * item identification fields for IAPItemIdentificationView.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class PickListItemListView : IAPItemIdentificationView
    {
        public string Id { get; set; }
        public int? Version { get; set; }
        public string PickListId { get; set; }
        public string ItemId { get; set; }
        public int QuantityForPick { get; set; }
        /// <summary>
        /// Nullable, unlike QuantityForPick, so a picked quantity can be absent.
        /// </summary>
        public int? PickedQuantity { get; set; }

        #region IAPItemIdentification
        /// <summary>
        /// This group carries the item identification; category, vendor and manufacturer are ids
        /// here, whereas ItemIdentificationView holds them as text.
        /// </summary>
        public string ItemName { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string CategoryId { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        #endregion
    }
}
