/*
 * Item-list assignment that adds a restriction type, a decimal availability value with its
 * availability type, and a time period.
 */
using Eldatix.TorvaNia.AccessControl.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class QuantityRestrictionAssignment : ItemListAssignment
	{
		public RestrictionType RestrictionType { get; set; }

		public decimal AvailabilityValue { get; set; }

		public AvailabilityType AvailabilityType { get; set; }

		public Domain.Model.TimePeriod TimePeriod { get; set; }
	}
}
