/*
 * Cost allocation filter entry: ids of a definition and a level, with a chosen value, all strings.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
	public class CostAllocationFilter
	{
		public string Id { get; set; }

		public string DefinitionId { get; set; }

		public string LevelId { get; set; }

		public string Value { get; set; }
	}
}
