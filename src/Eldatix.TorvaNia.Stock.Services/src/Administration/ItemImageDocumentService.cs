/*
 * Keeps one image per item, stored as a Document metadata record plus its data in the document
 * stream repository, and mirrored into a thumbnail and an item image. Add and Update write the
 * record, then the stream under the document id, then regenerate the thumbnail and item image from
 * the same stream. Delete removes all four pieces and reports whether each removal succeeded. Get
 * reads the item image and fills in a MIME type when none is stored.
 */
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Catalog.Client;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class ItemImageDocumentService : IItemImageDocumentService
    {
        private readonly IDocumentStreamRepository _repository;
        private readonly IDocumentRepository _documentRepository;
        private readonly IEntityThumbnailService _entityThumbnailService;
        private readonly IItemImageService _itemImageService;
        private readonly CatalogClient _catalogClient;

        public ItemImageDocumentService(IDocumentStreamRepository repository,
            IDocumentRepository documentRepository,
            IEntityThumbnailService entityThumbnailService,
            IItemImageService itemImageService,
            ICatalogClientFactory catalogClientFactory)
        {
            _repository = repository;
            _documentRepository = documentRepository;
            _entityThumbnailService = entityThumbnailService;
            _itemImageService = itemImageService;
            _catalogClient = catalogClientFactory.Create();
        }

        public async Task AddAsync(string itemId, Stream data, string path = null)
        {
            // The document name is a fresh GUID. The path is the file name of the supplied path,
            // so "C:\img\chair.png" becomes "chair.png", and without a path it falls back to the
            // item id.
            var document = new Document
            {
                Id = _documentRepository.GetId(),
                Name = System.Guid.NewGuid().ToString(),
                DocumentType = DocumentType.Image,
                ReferenceType = ReferenceType.Item,
                Path = GetPath(itemId, path),
                ItemId = itemId
            };

            _documentRepository.Add(document);

            await _repository.AddAsync(document.Id, data);

            // Passing null as the item id means the thumbnail receives the file name, or null when
            // no path was given, instead of the item id fallback.
            UpdateItemImageAndThumbnail(itemId, GetPath(null, path), data);
        }

        public bool Delete(string itemId)
        {
            // SingleOrDefault throws if more than one image document matches the item.
            var document = _documentRepository.Get().SingleOrDefault(x =>
                x.ItemId == itemId
                && x.ReferenceType == ReferenceType.Item
                && x.DocumentType == DocumentType.Image);

            if (document == null)
            {
                // An item with no image document counts as a successful delete, and the thumbnail
                // and item image are not checked.
                return true;
            }

            // Every removal step still runs after an earlier failure; &= keeps the result false
            // once any step returns false.
            var success = true;
            success &= _documentRepository.Delete(document);
            success &= _repository.Delete(document.Id);

            // Thumbnails are keyed by the item id together with the entity name "Item".
            var thumbnail = _entityThumbnailService.Get(itemId, nameof(Item));
            if (thumbnail != null)
            {
                success &= _entityThumbnailService.Delete(thumbnail);
            }

            var itemImage = _itemImageService.Get().SingleOrDefault(x => x.ItemId == itemId);
            if (itemImage != null)
            {
                success &= _itemImageService.Delete(itemImage);
            }

            return success;
        }

        public ItemImage Get(string itemId)
        {
            var itemImage = _itemImageService.Get().SingleOrDefault(x => x.ItemId == itemId);

            if (itemImage != null && string.IsNullOrEmpty(itemImage.MimeType))
            {
                // Only the returned object gets "image/png" here, for a stored image without a
                // MIME type.
                itemImage.MimeType = "image/png";
            }

            return itemImage;
        }

        public async Task<bool> UpdateAsync(string itemId, Stream data, string path = null)
        {
            // Single throws when no image document exists, so AddAsync must have run for this item
            // first.
            var document = _documentRepository.Get().Single(x => x.ItemId == itemId
                                                                 && x.ReferenceType == ReferenceType.Item
                                                                 && x.DocumentType == DocumentType.Image);

            document.Path = GetPath(itemId, path);

            _documentRepository.Update(document, document.Id);

            await _repository.AddAsync(document.Id, data);

            UpdateItemImageAndThumbnail(itemId, GetPath(null, path), data);

            // Returns true whenever no step throws.
            return true;
        }

        private string GetPath(string itemId, string path)
        {
            // A path that is whitespace only counts as absent.
            if (!string.IsNullOrWhiteSpace(path))
            {
                return System.IO.Path.GetFileName(path);
            }

            return itemId;
        }

        private void UpdateItemImageAndThumbnail(string itemId, string filename, Stream data)
        {
            var thumbnail = _entityThumbnailService.GenerateThumbnail(data, filename);
            _entityThumbnailService.AddOrUpdate(itemId, nameof(Item), thumbnail);
            _itemImageService.AddOrUpdate(itemId, data);
        }
    }
}
