/*
 * Where a return came from: the picks being returned and a handling group id.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public sealed class ReturnSource
    {
        public ICollection<ReturnSourcePick> Picks { get; set; }

        public string HandlingGroupId { get; set; }
    }
}
