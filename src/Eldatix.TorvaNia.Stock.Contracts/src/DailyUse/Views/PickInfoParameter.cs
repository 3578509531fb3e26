/*
 * Parameter naming an item and the cost allocations selected for it.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class PickInfoParameter
	{
		public string ItemId { get; set; }
		public ICollection<Eldatix.TorvaNia.Stock.DailyUse.SelectedCostAllocation> SelectedCostAllocations { get; set; }
	}
}
