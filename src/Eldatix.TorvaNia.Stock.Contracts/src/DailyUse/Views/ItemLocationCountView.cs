/*
 * Pairs an item id with a plain integer count.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationCountView
    {
        public string ItemId { get; set; }
        public int Count { get; set; }
    }
}
