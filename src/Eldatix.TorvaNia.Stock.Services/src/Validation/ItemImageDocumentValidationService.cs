/*
 * Decides whether an item's single image document may be added, updated, deleted or read,
 * returning a critical result carrying a message key at the first failed rule, or Ok. Add, update
 * and delete first confirm that the item exists. They then search all documents for one with the
 * item's id, the Item reference type and the ItemImage document type: add requires that none
 * exists, while update and delete require one. Add and update also need a stream, which counts as
 * an image only if the thumbnail service can build a thumbnail from it.
 */
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ItemImageDocumentValidationService : EntityValidationServiceBase, IItemImageDocumentValidationService
    {
        private readonly IItemRepository _itemRepository;
        private readonly IDocumentRepository _documentRepository;
        private readonly IEntityThumbnailService _entityThumbnailService;
        private readonly IItemImageDocumentService _itemImageDocumentService;
        private readonly StockEventSource _log;

        public ItemImageDocumentValidationService(
            IItemRepository itemRepository,
            IDocumentRepository repository,
            IEntityThumbnailService entityThumbnailService,
            IItemImageDocumentService itemImageDocumentService,
            StockEventSource log)
        {
            _itemRepository = itemRepository;
            _documentRepository = repository;
            _entityThumbnailService = entityThumbnailService;
            _itemImageDocumentService = itemImageDocumentService;
            _log = log;
        }

        /// <summary>
        /// Checks run in a fixed order, so a missing item is reported before an existing image, and
        /// both before a null stream.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(string id, Stream data)
        {
            if (_itemRepository.Get(id) == null)
            {
                return Critical("NonExistentItem");
            }

            // SingleOrDefault returns null when no document matches and throws if two or more
            // match.
            var image = _documentRepository.Get().SingleOrDefault(x => x.ItemId == id
                                                                       && x.ReferenceType == ReferenceType.Item
                                                                       && x.DocumentType == DocumentType.ItemImage);
            if (image != null)
            {
                return Critical("ImageDocumentForItemAlreadyExists");
            }

            if (data == null)
            {
                return Critical("InternalDocumentsMustHaveStreams");
            }

            // Here image is always null, so the thumbnail service receives a null path.
            return ValidateDocumentStreamAsImage(data, image);
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            if (_itemRepository.Get(id) == null)
            {
                return Critical("NonExistentItem");
            }

            var image = _documentRepository.Get().SingleOrDefault(x => x.ItemId == id
                                                                       && x.ReferenceType == ReferenceType.Item
                                                                       && x.DocumentType == DocumentType.ItemImage);
            if (image == null)
            {
                return Critical("ImageDocumentForItemDoesNotExist");
            }

            return Ok();
        }

        /// <summary>
        /// Unlike the other checks, this one does not look up the item; it relies only on whether
        /// the image document service returns a document for the id.
        /// </summary>
        public EntityValidationResult ValidateBeforeGet(string id)
        {
            var image = _itemImageDocumentService.Get(id);
            if (image == null)
            {
                return Critical("ItemImageNotFound");
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, Stream data)
        {
            if (_itemRepository.Get(id) == null)
            {
                return Critical("NonExistentItem");
            }

            var image = _documentRepository.Get().SingleOrDefault(x => x.ItemId == id
                                                                       && x.ReferenceType == ReferenceType.Item
                                                                       && x.DocumentType == DocumentType.ItemImage);
            if (image == null)
            {
                return Critical("ImageDocumentForItemDoesNotExist");
            }

            if (data == null)
            {
                return Critical("InternalDocumentsMustHaveStreams");
            }

            // The existing document is passed so that its path reaches the thumbnail service.
            return ValidateDocumentStreamAsImage(data, image);
        }

        private EntityValidationResult ValidateDocumentStreamAsImage(Stream stream, Document document)
        {
            // Rewinding lets the thumbnail read start at byte zero. The stream must be seekable,
            // because setting Position throws before the try is entered.
            stream.Position = 0;
            try
            {
                _entityThumbnailService.GenerateThumbnail(stream, document?.Path);
            }
            catch
            {
                return Critical("CannotConverterImageTypeDocumentToRealImage");
            }
            finally
            {
                // Rewinding again on both success and failure hands the caller the stream at its
                // start, ready to be stored.
                stream.Position = 0;
            }

            return Ok();
        }
    }
}
