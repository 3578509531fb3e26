/*
 * Its own Id hides ItemLocationView.Id, so reading it here skips the LocationId fallback.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForAdjustmentView : ItemLocationView
    {
        public string Id { get; set; }
    }
}
