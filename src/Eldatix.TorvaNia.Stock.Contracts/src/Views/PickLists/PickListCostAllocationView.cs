/*
 * One cost allocation entry of a pick list: level and definition ids, the stored value and its
 * display text.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class PickListCostAllocationView
    {
        public string LevelId { get; set; }
        public string DefinitionId { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
    }
}
