/*
 * Plain criteria object for item searches, with no logic of its own. Arrays hold Ids or enum
 * values, nullable Booleans give three states, and LocationAssignmentRule values match the Rule
 * field of ItemLocationAssignment.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemFilter
	{
		public string[] Devices { get; set; }
		public string[] Vendors { get; set; }
		public string[] ServiceVendors { get; set; }
		public string[] Manufacturers { get; set; }
		public ItemType[] ItemTypes { get; set; }
		public ItemStatus[] ItemStatuses { get; set; }
		public string[] Categories { get; set; }
		public ItemClassification[] ItemClassifications { get; set; }
		public bool? IsQuoted { get; set; }
		public bool? IsSerialized { get; set; }
		public string[] GtcClassifications { get; set; }
		public bool? IsFromExternalSource { get; set; }
		public bool? IsInDevice { get; set; }
		public bool? IsServiced { get; set; }
		public bool? IsAssembly { get; set; }
		public bool? IsConsignment { get; set; }
		public bool? HasLotNumbersTracking { get; set; }
		public string[] ExcludedItemIds { get; set; }
		public LocationAssignmentRule[] Rules { get; set; }
	}
}
