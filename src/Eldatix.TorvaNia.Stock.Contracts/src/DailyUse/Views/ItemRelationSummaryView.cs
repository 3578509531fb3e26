/*
 * Sealed set of integer counters for an item's relations, covering alternative, spare part,
 * matching and assembly relations, with separate master and hidden counts; unset counters read 0.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public sealed class ItemRelationSummaryView
    {
        public int AlternativeItemsCount { get; set; }
        public int MasterAlternativeItemsCount { get; set; }
        public int SparePartsCount { get; set; }
        public int MasterSparePartsCount { get; set; }
        public int MatchingItemsCount { get; set; }
        public int AssemblyItemsCount { get; set; }
        public int AssemblyHiddenItemsCount { get; set; }
        public int AssembliesCount { get; set; }
    }
}
