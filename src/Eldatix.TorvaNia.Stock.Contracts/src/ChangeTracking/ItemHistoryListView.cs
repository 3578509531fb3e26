/*
 * Sealed item history list view that adds nothing to HistoryListViewBase.
 */
using Eldatix.TorvaNia.Domain.Model.Tracking;

namespace Eldatix.TorvaNia.Stock.Contracts.ChangeTracking
{
    public sealed class ItemHistoryListView : HistoryListViewBase
    {
    }
}
