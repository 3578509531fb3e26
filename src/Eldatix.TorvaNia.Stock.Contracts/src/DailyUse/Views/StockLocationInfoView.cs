/*
 * Location name with nullable X and Y position and nullable X and Y size.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class StockLocationInfoView
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public int? X { get; set; }
		public int? Y { get; set; }
		public int? SizeX { get; set; }
		public int? SizeY { get; set; }
	}
}
