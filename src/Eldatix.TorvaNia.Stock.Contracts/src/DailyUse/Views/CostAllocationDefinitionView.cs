/*
 * Carries one cost allocation definition entry: its level and definition ids, a value, whether a
 * custom value may be entered, and thumbnail info.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class CostAllocationDefinitionView
    {
        public string Id { get; set; }
        public string CostAllocationLevelId { get; set; }
        public string CostAllocationDefinitionId { get; set; }
        public string Value { get; set; }
        public bool AllowCustomValue { get; set; }
        public ThumbnailInfo ThumbnailInfo { get; set; }
    }
}
