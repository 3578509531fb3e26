/*
 * Request to pick the given Pick entities from a pick list within a transaction, with an untyped
 * data context alongside.
 */
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class PickFromListParameter
    {
        public string PickListId { get; set; }
        public string TransactionId { get; set; }
        public ICollection<Pick> Entities { get; set; }
        public object DataContext { get; set; }
    }
}
