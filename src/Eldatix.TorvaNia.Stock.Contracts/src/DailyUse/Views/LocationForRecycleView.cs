/*
 * Location view for recycling that adds a storage module order value.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class LocationForRecycleView : LocationView
    {
        public int StorageModuleOrder { get; set; }
    }
}
