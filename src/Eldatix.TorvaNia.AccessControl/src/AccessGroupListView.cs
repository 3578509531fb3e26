/*
 * Flat read model for one row of a product access group's item list: it holds item ids, name,
 * type, description, package quantity, custom field values, and category, vendor and manufacturer
 * ids, with QuantityRestrictionListView adding restriction columns.
 */
using System.Collections.Generic;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class AccessGroupListView
	{
		public string Id { get; set; }
		public string ProductAccessGroupId { get; set; }
		public string ItemId { get; set; }
		public string ItemExternalId { get; set; }
		public string ItemName { get; set; }
		public string ItemType { get; set; }
		public string ItemDescription { get; set; }
		public int? PackageQuantity { get; set; }
		public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
		public string CategoryId { get; set; }
		public string VendorId { get; set; }
		public string ManufacturerId { get; set; }
	}
}
