/*
 * Service list line for internal use. It combines the item's identifying, category, vendor and
 * manufacturer fields with the service quantities, unit, expected date and note. Access checks
 * name the item, not the line.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class InternalServiceListItemView : IAuthorizedViewEntity, IAPItemIdentificationView
    {
        public string Id { get; set; }

        public string ServiceListId { get; set; }
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public string CategoryId { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }

        public string SerialNumber { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// Both service quantities are plain ints and read 0 when unset, while ExpectedDate and
        /// UnitOfMeasure can be null.
        /// </summary>
        public int QuantityForService { get; set; }
        public int QuantityAtService { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public DateTimeOffset? ExpectedDate { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Returns a new one-element array naming ItemId with the Item type; ServiceListId is not
        /// part of it.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };
        }
    }
}
