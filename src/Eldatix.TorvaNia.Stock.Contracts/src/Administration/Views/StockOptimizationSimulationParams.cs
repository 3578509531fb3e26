/*
 * Input for simulating one item, chosen by ItemExternalId, on one device over a time period or
 * From/To with given ordering days.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StockOptimizationSimulationParams
    {
        public int TimePeriod { get; set; }
        public DateTimeOffset? From { get; set; }
        public DateTimeOffset? To { get; set; }
        public string ItemExternalId { get; set; }
        public string DeviceId { get; set; }
        public ICollection<string> OrderingDays { get; set; }
    }
}
