/*
 * Pick subtype of ItemLocationView that adds no members of its own.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForPickView : ItemLocationView
    {
    }
}
