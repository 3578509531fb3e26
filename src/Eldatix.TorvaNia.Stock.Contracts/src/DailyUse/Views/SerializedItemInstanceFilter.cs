/*
 * Filter that selects one item's serialized instances by a collection of serial numbers.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class SerializedItemInstanceFilter
	{
		public string ItemId { get; set; }
		public ICollection<string> SerialNumbers { get; set; }
	}
}
