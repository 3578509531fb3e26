/*
 * Sums Int32 quantities as Int64 and caps the total at Int32.MaxValue, so a large total saturates
 * instead of overflowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class OverflowCheckOperation
    {
        public static Int32 Sum(IEnumerable<Int32> quantities)
        {
            return (Int32)Math.Min(quantities.Sum(q => (Int64)q), Int32.MaxValue);
        }
    }
}
