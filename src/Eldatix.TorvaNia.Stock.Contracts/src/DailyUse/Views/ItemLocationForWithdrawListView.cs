/*
 * Withdraw-list subtype of ItemLocationView that adds no members.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForWithdrawListView : ItemLocationView
    {
    }
}
