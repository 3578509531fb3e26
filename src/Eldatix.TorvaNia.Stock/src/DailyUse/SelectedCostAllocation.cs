/*
 * One chosen cost allocation: its level, definition, optional value type and the chosen value.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class SelectedCostAllocation
    {
        public string LevelId { get; set; }
        public string DefinitionId { get; set; }
        public CostAllocationValueType? LevelType { get; set; }
        public string Value { get; set; }
    }
}
