/*
 * Data holder for one pick: when it was picked, how many, by which user, and its cost allocations.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class PickView
    {
        public ICollection<CostAllocationView> CostAllocation { get; set; }
        public DateTimeOffset DatePicked { get; set; }
        public int Quantity { get; set; }
        public string User { get; set; }
    }
}
