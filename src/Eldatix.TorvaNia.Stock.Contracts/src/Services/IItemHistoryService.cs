/*
 * Reads an item's history as a read-only list of views.
 */
using Eldatix.TorvaNia.Stock.Contracts.ChangeTracking;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IItemHistoryService
	{
		IReadOnlyCollection<ItemHistoryListView> GetList(string itemId);
	}
}
