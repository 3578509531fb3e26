/*
 * Sealed id and name pair used as one step of AvailableView.OwnCategoryPath.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public sealed class CategoryView
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
