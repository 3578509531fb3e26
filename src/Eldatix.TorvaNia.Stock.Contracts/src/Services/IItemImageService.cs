using System.Collections.Generic;
using System.IO;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The item images (the small pictures shown for items).
    /// </summary>
    public interface IItemImageService : IEntityService<ItemImage>
    {
        /// <summary>
        /// The image of one item, or null.
        /// </summary>
        ItemImage Get(string itemId);

        IEnumerable<ItemImage> GetMany(IReadOnlyCollection<string> itemIds);

        void Add(string itemId, Stream stream);

        void Update(ItemImage itemImage, Stream stream);

        ItemImage AddOrUpdate(string itemId, Stream stream);
    }
}
