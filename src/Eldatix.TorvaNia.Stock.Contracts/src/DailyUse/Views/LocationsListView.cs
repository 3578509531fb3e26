/*
 * Generic wrapper that pairs a sequence of location rows with one transaction id.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class LocationsListView<TData>
    {
        public IEnumerable<TData> ItemLocations { get; set; }
        public string TransactionId { get; set; }
    }
}
