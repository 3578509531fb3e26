/*
 * Rotator module summary: decimal position height, nullable blocked count, used position count and
 * a connected module identifier.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class RotatorStorageModuleView
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public decimal PositionHeight { get; set; }

        public int? BlockedPositionCount { get; set; }

        public int UsedPositionCount { get; set; }

        public string ConnectedModuleId { get; set; }
    }
}
