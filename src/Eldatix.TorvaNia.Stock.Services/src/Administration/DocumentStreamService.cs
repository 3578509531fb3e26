/*
 * Stores raw document content through a stream repository and keeps each item's thumbnail and item
 * image in step with product pictures that belong to master data. Single adds and updates go
 * through AddAsync, which writes the stream and then rebuilds the item's images via
 * UpdateItemImages. AddManyAsync does the same for a batch, but it loads existing thumbnails and
 * item images once so it can update records it finds instead of looking each one up.
 * UpdateItemImagesAsync rebuilds an item's images from its product picture, read from the catalog
 * or the repository, and removes them when the item has no picture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Catalog.Client;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class DocumentStreamService : IDocumentStreamService
    {
        private readonly IDocumentStreamRepository _repository;
        private readonly IDocumentRepository _documentRepository;
        private readonly IEntityThumbnailService _entityThumbnailService;
        private readonly IItemImageService _itemImageService;
        private readonly CatalogClient _catalogClient;

        public DocumentStreamService(IDocumentStreamRepository repository,
            IDocumentRepository documentRepository,
            IEntityThumbnailService entityThumbnailService,
            IItemImageService itemImageService,
            ICatalogClientFactory catalogClientFactory)
        {
            _repository = repository;
            _documentRepository = documentRepository;
            _entityThumbnailService = entityThumbnailService;
            _itemImageService = itemImageService;
            // The catalog client is created once per service instance and reused by every
            // UpdateItemImagesAsync call.
            _catalogClient = catalogClientFactory.Create();
        }

        public async Task AddAsync(string documentId, Document document, Stream data)
        {
            // UpdateAsync passes null, so the metadata is loaded by id here to decide whether
            // images must be regenerated.
            if (document == null)
            {
                document = _documentRepository.Get(documentId);
            }

            await _repository.AddAsync(documentId, data);

            if (document.DocumentType == DocumentType.ProductPicture &&
                document.ReferenceType == ReferenceType.MasterData)
            {
                UpdateItemImages(document, data);
            }
        }

        public async Task AddManyAsync(IReadOnlyCollection<(Document, byte[])> documents)
        {
            // The HashSet holds one id per item, so two pictures for the same item give one entry.
            var itemIds =
                new HashSet<string>(documents.Where(x => x.Item1.DocumentType == DocumentType.ProductPicture &&
                                                         x.Item1.ReferenceType == ReferenceType.MasterData)
                    .Select(x => x.Item1.ItemId));
            // The cache stays null when no document qualifies, and it is only read under the same
            // product-picture condition, so it is never dereferenced as null. ToDictionary throws
            // if two Item thumbnails share an entity id.
            var thumbnailsCache = itemIds.Any()
                ? _entityThumbnailService.Get().Where(x => x.EntityType == "Item")
                    .Filter(itemIds, x => itemIds.Contains(x.EntityId), x => x, x => itemIds.Contains(x.EntityId))
                    .ToDictionary(x => x.EntityId)
                : null;
            // Indexing a lookup with a missing item id yields an empty sequence, so the Any check
            // below also covers items with no image yet.
            var itemImages = _itemImageService.GetMany(itemIds)
                .ToLookup(x => x.ItemId);

            foreach (var item in documents)
            {
                // Each byte array gets its own stream, and the stream is disposed once that
                // document's content and images are written.
                using (var memoryStream = new MemoryStream(item.Item2))
                {
                    await _repository.AddAsync(item.Item1.Id, memoryStream);

                    if (item.Item1.DocumentType == DocumentType.ProductPicture &&
                        item.Item1.ReferenceType == ReferenceType.MasterData)
                    {
                        var thumbnail = _entityThumbnailService.GenerateThumbnail(memoryStream, item.Item1?.Path);
                        // An existing thumbnail is overwritten in place as PNG. A thumbnail added
                        // through AddOrUpdate is not put into the cache, so a later document in
                        // the batch for the same item calls AddOrUpdate again.
                        if (thumbnailsCache.TryGetValue(item.Item1.ItemId, out var result))
                        {
                            result.MimeType = "image/png";
                            result.Content = thumbnail;
                            _entityThumbnailService.Update(result, result.Id);
                        }
                        else
                        {
                            _entityThumbnailService.AddOrUpdate(item.Item1.ItemId, "Item", thumbnail);
                        }

                        if (itemImages[item.Item1.ItemId].Any())
                        {
                            // Only the first existing image of the item is replaced.
                            _itemImageService.Update(itemImages[item.Item1.ItemId].First(), memoryStream);
                        }
                        else
                        {
                            _itemImageService.AddOrUpdate(item.Item1.ItemId, memoryStream);
                        }
                    }
                }
            }
        }

        public async Task UpdateAsync(string documentId, Stream data)
        {
            // The old content is removed first. AddAsync then stores the new stream and
            // regenerates images if the document is a master-data product picture.
            Delete(documentId);
            await AddAsync(documentId, null, data);
        }

        public async Task UpdateItemImagesAsync(string itemId)
        {
            // SingleOrDefault throws if an item has more than one product picture.
            var document = _documentRepository.Get()
                .SingleOrDefault(x => x.ItemId == itemId && x.DocumentType == DocumentType.ProductPicture);
            if (document != null)
            {
                // A real catalog id means the content is read from the catalog by path. A null id
                // or the marker value means the content is read from this repository.
                if (document.CatalogId != null && document.CatalogId != "#FromCatalog#")
                {
                    using (var stream = await _catalogClient.GetCatalogDocumentStreamAsync(
                        catalogId: document.CatalogId,
                        path: document.Path))
                    {
                        UpdateItemImages(document, stream);
                    }
                }
                else
                {
                    using (var stream = await _repository.GetAsync(document.Id))
                    {
                        UpdateItemImages(document, stream);
                    }
                }
            }
            else
            {
                // With no product picture left, the item's thumbnail and image are removed.
                DeleteItemImages(itemId);
            }
        }

        public void DeleteItemImages(string itemId)
        {
            DeleteItemImagesMany(new[] { itemId });
        }

        public void DeleteItemImagesMany(IReadOnlyCollection<string> itemIds)
        {
            // Null or empty input returns before any query is made.
            if (itemIds == null || !itemIds.Any())
            {
                return;
            }

            var ids = new HashSet<string>(itemIds.Distinct());
            var thumbnails = _entityThumbnailService.Get()
                .Filter(ids, x => ids.Contains(x.EntityId) && x.EntityType == "Item", x => x,
                    x => ids.Contains(x.EntityId) && x.EntityType == "Item").ToDictionary(x => x.EntityId);
            var itemImages = _itemImageService.Get()
                .Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId)).ToDictionary(x => x.ItemId);

            foreach (var itemId in itemIds)
            {
                // The TryGetValue checks skip items that have no thumbnail or no image.
                if (thumbnails.TryGetValue(itemId, out var thumbnail) && thumbnail != null)
                {
                    _entityThumbnailService.Delete(thumbnail);
                }

                if (itemImages.TryGetValue(itemId, out var itemImage) && itemImage != null)
                {
                    _itemImageService.Delete(itemImage);
                }
            }
        }

        private void UpdateItemImages(Document document, Stream data)
        {
            // One stream feeds both the thumbnail generation and the stored item image.
            var thumbnail = _entityThumbnailService.GenerateThumbnail(data, document?.Path);
            _entityThumbnailService.AddOrUpdate(document.ItemId, "Item", thumbnail);
            _itemImageService.AddOrUpdate(document.ItemId, data);
        }

        public Task<Stream> GetAsync(string documentId)
        {
            return _repository.GetAsync(documentId);
        }

        public bool Delete(string documentId)
        {
            return _repository.Delete(documentId);
        }
    }
}
