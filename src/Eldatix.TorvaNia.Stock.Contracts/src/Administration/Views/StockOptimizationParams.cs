/*
 * Input for a stock optimization run: a time period or explicit From/To dates, a service level,
 * whether to compute safety stock, and string filters for ordering days, vendors, stocks, devices,
 * item categories and classifications. Nothing here checks which of TimePeriod and From/To
 * applies.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StockOptimizationParams
    {
        public int TimePeriod { get; set; }
        public DateTimeOffset? From { get; set; }
        public DateTimeOffset? To { get; set; }
        public decimal ServiceLevel { get; set; }
        public bool CalculateSafetyStock { get; set; }
        public ICollection<string> OrderingDays { get; set; }
        public ICollection<string> Vendors { get; set; }
        public ICollection<string> Stocks { get; set; }
        public ICollection<string> Devices { get; set; }
        public ICollection<string> ItemCategory { get; set; }
        public ICollection<string> ItemClassification { get; set; }
    }
}
