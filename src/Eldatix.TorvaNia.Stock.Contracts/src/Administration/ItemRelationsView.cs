/*
 * Carries an item's identification fields, its package quantity and its custom field values as an
 * IAPItemIdentificationView. SparePartRelationView derives from it, so adding or renaming a
 * property here also changes that type's shape.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class ItemRelationsView : IAPItemIdentificationView
    {
        public String Id { get; set; }
        public String ItemName { get; set; }
        public String ItemExternalId { get; set; }
        public String ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        public Int32? PackageQuantity { get; set; }
        public String CategoryId { get; set; }
        public String VendorId { get; set; }
        public String ManufacturerId { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
    }
}
