using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Usage cost of an item: the cost, how it is charged and the time period it applies to.
    /// </summary>
    public class UsageCost
    {
        public decimal? Cost { get; set; }
        public UsageCostStructure? Structure { get; set; }
        public TimePeriod TimePeriod { get; set; }
    }
}
