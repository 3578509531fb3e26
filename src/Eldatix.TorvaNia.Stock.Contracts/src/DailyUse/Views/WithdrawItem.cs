/*
 * Withdrawal request for a quantity of one item from one location under a location rule, with a
 * serial number collection that may be null.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class WithdrawItem
	{
		public string Id { get; set; }
		public string ItemId { get; set; }
		public string LocationId { get; set; }
		public LocationAssignmentRule LocationRule { get; set; }
		public int Quantity { get; set; }
		public ICollection<string> SerialNumbers { get; set; }
	}
}
