/*
 * Quantity line of an item action extended with a free-text reason.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionScrapQuantityView : ItemActionQuantityView
    {
        public string Reason { get; set; }
    }
}
