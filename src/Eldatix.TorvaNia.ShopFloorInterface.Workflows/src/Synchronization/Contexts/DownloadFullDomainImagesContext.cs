/*
 * Adds paging state to an image download: a first-page flag, a page count and synchronization ids.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    internal class DownloadFullDomainImagesContext : DownloadImagesContext
    {
        internal bool FirstPage { get; set; }

        internal int SynchronizationPagesCount { get; set; }

        internal string[] SynchronizationIds { get; set; }
    }
}
