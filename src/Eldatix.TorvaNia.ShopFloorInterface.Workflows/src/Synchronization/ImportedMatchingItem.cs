/*
 * Holds an Id with the catalog item Ids paired with it.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
	internal class ImportedMatchingItem
	{
		public string Id { get; set; }
		public string[] CatalogItemIds { get; set; }
	}
}
