/*
 * Groups picking and inventory settings; Id defaults to the class name as a fixed key.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class StockDailyUseSettingGroup
    {
        public string Id { get; set; } = nameof(StockDailyUseSettingGroup);

        public PickingSettings PickingSettings { get; set; }

        public InventorySettings InventorySettings { get; set; }
    }
}
