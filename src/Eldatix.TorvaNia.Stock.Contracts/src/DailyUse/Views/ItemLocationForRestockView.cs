/*
 * Restock subtype of ItemLocationView; it only gives the shared shape its own type.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForRestockView : ItemLocationView
    {
    }
}
