/*
 * Parameter naming an item, a reason and the pick identifiers to scrap.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class ScrapPicksParameter
	{
		public string ItemId { get; set; }
		public string Reason { get; set; }
		public ICollection<string> PickIds { get; set; }
	}
}
