/*
 * Links an item to a cost allocation instance by their ids and also carries, as an
 * IAPItemIdentificationView, the item's identification fields, package quantity and custom field
 * values. Id is a separate value from both ItemId and CostAllocationInstanceId.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class CostAllocationInstanceItemRelationView : IAPItemIdentificationView
    {
        public String Id { get; set; }
        public String ItemId { get; set; }
        public String CostAllocationInstanceId { get; set; }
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
