/*
 * Reads and stores item images, one image per item id. Ids are filled in on add, and a missing
 * mime type is reported as image/png on every read path. Stream-based writes are declared but
 * throw in this class, so only a subclass that overrides them can accept image content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class ItemImageService : StockEntityService<ItemImage>, IItemImageService
    {
        public ItemImageService(IItemImageRepository repository, ObjectCopier copier) : base(repository, copier, null)
        {

        }

        public override void Add(ItemImage item)
        {
            // The id is set only when empty, so a caller-supplied id is kept.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            base.Add(item);
        }

        public ItemImage Get(string itemId)
        {
            if (string.IsNullOrWhiteSpace(itemId))
            {
                return null;
            }

            // Looks the image up by item id, not by its own id. SingleOrDefault throws if two
            // images share an item.
            var itemImage = Repository.Get().SingleOrDefault(image => image.ItemId == itemId);

            if (itemImage != null && string.IsNullOrEmpty(itemImage.MimeType))
            {
                itemImage.MimeType = "image/png";
            }

            return itemImage;
        }

        public IEnumerable<ItemImage> GetMany(IReadOnlyCollection<string> itemIds)
        {
            if (itemIds == null || !itemIds.Any())
            {
                return Array.Empty<ItemImage>();
            }

            var ids = new HashSet<string>(itemIds.Distinct());

            // ToArray runs the query once. The Select after it is lazy, so the image/png default
            // is set on each image only when the result is enumerated.
            return Repository.Get().Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId))
                .ToArray()
                .Select(image =>
                {
                    if (image != null && string.IsNullOrEmpty(image.MimeType))
                    {
                        image.MimeType = "image/png";
                    }

                    return image;
                });
        }

        /// <summary>
        /// Virtual so a subclass can take over stream uploads; this base always throws.
        /// </summary>
        public virtual void Add(string itemId, Stream stream)
        {
            throw new NotSupportedException();
        }

        public virtual void Update(ItemImage itemImage, Stream stream)
        {
            throw new NotSupportedException();
        }

        public virtual ItemImage AddOrUpdate(string itemId, Stream stream)
        {
            throw new NotSupportedException();
        }
    }
}
