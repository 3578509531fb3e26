/*
 * Row view that adds to AccessGroupListView the same four restriction fields
 * QuantityRestrictionAssignment carries, shown alongside the item details.
 */
using Eldatix.TorvaNia.AccessControl.Lookups;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class QuantityRestrictionListView : AccessGroupListView
	{
		public RestrictionType RestrictionType { get; set; }

		public decimal AvailabilityValue { get; set; }

		public AvailabilityType AvailabilityType { get; set; }

		public TimePeriod TimePeriod { get; set; }
    }
}
