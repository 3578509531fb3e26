/*
 * Compact pick list view: whether quantities may change, the item count and the cost allocation
 * values set on the list.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class PickListView
    {
        public string Id { get; set; }
        public bool AllowChangeQuantity { get; set; }
        public int ItemsCount { get; set; }
        public ICollection<PickListCostAllocationView> CostAllocationValues { get; set; }
    }
}
