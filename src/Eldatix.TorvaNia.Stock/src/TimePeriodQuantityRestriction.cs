using System;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Restricts the pieces taken within a time period. Only TimePeriodInTicks is stored;
    /// TimePeriod reads and writes the same value as a TimeSpan.
    /// </summary>
    public class TimePeriodQuantityRestriction : QuantityRestriction
    {
        public long TimePeriodInTicks { get; set; }

        public TimeSpan TimePeriod
        {
            get { return TimeSpan.FromTicks(TimePeriodInTicks); }
            set { TimePeriodInTicks = value.Ticks; }
        }
    }
}
