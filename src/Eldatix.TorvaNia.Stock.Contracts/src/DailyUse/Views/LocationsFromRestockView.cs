/*
 * Another subtype of ItemLocationView with no members, distinct only by its type.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class LocationsFromRestockView : ItemLocationView
    {
    }
}
