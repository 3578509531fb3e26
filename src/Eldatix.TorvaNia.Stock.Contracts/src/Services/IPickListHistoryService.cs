using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Stock.Contracts.ChangeTracking;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IPickListHistoryService
	{
		/// <summary>
		/// History list entries for one pick list, with the changes of its relations.
		/// </summary>
		IReadOnlyCollection<PickListHistoryListView> GetList(string listId);

		ChangeTrackingEntry GetDetail(string listId, string historyId);
	}
}
