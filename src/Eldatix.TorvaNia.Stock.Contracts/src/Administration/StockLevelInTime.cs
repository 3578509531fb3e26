/*
 * Records one stock level at a timestamp, with an optional ordering-day flag;
 * StockOptimizationResult holds arrays of these.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class StockLevelInTime
    {
        public Int32 StockLevel { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public Boolean? IsOrderingDay { get; set; }
    }
}
