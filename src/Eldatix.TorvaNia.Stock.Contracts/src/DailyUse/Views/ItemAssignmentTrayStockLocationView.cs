/*
 * Tray variant of the assignment location view that adds the id of its base location.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemAssignmentTrayStockLocationView : ItemAssignmentStockLocationView
    {
        public string BaseLocationId { get; set; }
    }
}
