/*
 * Pick list history view that adds a read-only collection of detail change strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model.Tracking;

namespace Eldatix.TorvaNia.Stock.Contracts.ChangeTracking
{
    public sealed class PickListHistoryListView : HistoryListViewBase
    {
        public IReadOnlyCollection<string> DetailChanges { get; set; }
    }
}
