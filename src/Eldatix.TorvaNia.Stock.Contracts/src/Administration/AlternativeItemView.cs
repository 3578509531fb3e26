/*
 * Pairs an alternative item with an array of inherited alternative items.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class AlternativeItemView
    {
        public ItemRelationsView AlternativeItem { get; set; }

        public ItemRelationsView[] InheritedAlternativeItems { get; set; }
    }
}
