/*
 * Holds the state of one image download: a blob id, its data length, and thumbnail and item image
 * lists. The lists start empty and, being get-only, are filled in place and never replaced.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using System.Collections.Generic;
    using Stock;

    internal class DownloadImagesContext
    {
        internal string ImagesBlobId { get; set; }

        internal long ImagesDataLength { get; set; }

        public List<EntityThumbnail> EntityThumbnails { get; } = new List<EntityThumbnail>();

        public List<ItemImage> ItemImages { get; } = new List<ItemImage>();
    }
}
