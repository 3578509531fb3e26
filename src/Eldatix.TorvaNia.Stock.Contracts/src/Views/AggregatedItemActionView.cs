/*
 * Flat view of one item's aggregated action data: identifying and category text, vendor and
 * manufacturer, and two counts. GetAuthorizedViewInfo names the item for access checks.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class AggregatedItemActionView : IAuthorizedViewEntity, IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string Description { get; set; }
        public ItemType ItemType { get; set; }
        public bool IsAssembly { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// Plain ints, so an unset count reads as 0 and cannot be told apart from a real zero.
        /// </summary>
        public int Quantity { get; set; }
        public int AvailableQuantityForNotReceive { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public string Vendor { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// Builds a new one-element array on each call, pairing ItemId with the Item type; the
        /// view's own Id is not used.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };
        }
    }
}
