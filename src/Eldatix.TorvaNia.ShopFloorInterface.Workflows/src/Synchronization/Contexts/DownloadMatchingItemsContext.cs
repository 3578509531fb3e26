/*
 * Holds one matching items download: its blob id, the imported items array and the data length,
 * all settable.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    internal class DownloadMatchingItemsContext
    {
        public string MatchingItemsBlobId { get; set; }

        public ImportedMatchingItem[] MatchingItemsData { get; set; }

        public long MatchingItemsDataLength { get; set; }
    }
}
