/*
 * Pairs an entity identifier with an entity type given as a string.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class ThumbnailInfo
	{
		public string EntityId { get; set; }
		public string EntityType { get; set; }
	}
}
