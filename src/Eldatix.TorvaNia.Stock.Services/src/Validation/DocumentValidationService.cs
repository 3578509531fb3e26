/*
 * Validates stock documents before they are added or updated, one at a time or in batches, on top
 * of the base stock-entity rules. For an item, each document type other than Other may be held by
 * only one document. External documents must be of type Other, must not have ShowOnSfi set and
 * must carry no stream; internal documents must carry a stream. Image documents must survive
 * thumbnail generation. The single-entity path queries repositories on each call, while the batch
 * path preloads items and documents into lookups and passes them to ValidateDocument through its
 * optional parameters, and each check runs only if the previous one returned no critical result.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq;
	using System.Security.Principal;
	using System.Threading;
	using Eldatix.TorvaNia.Catalog.Client;
	using Crosscutting;
	using Domain.Model;
	using Domain.Model.EventSource;
	using Domain.Model.Validation;
	using Domain.Services.Extensions;
	using Domain.Services.Validation;
	using Infrastructure.Contracts.Repositories;
	using Infrastructure.Contracts.Repositories.Administration;
	using Lookups;
	using Security;
	using IEntityThumbnailService = Contracts.Services.IEntityThumbnailService;
	using Item = Eldatix.TorvaNia.Stock.Item;

	public class DocumentValidationService : StockEntityValidationService<Document>, Contracts.Validation.IDocumentValidationService
	{
		private readonly IItemRepository _itemRepository;

		private readonly IEntityThumbnailService _entityThumbnailService;

		private readonly IDocumentStreamRepository _documentStreamRepository;

		private readonly CatalogClient _catalogClient;

		public DocumentValidationService(
			IDocumentRepository repository,
			IItemRepository itemRepository,
			IDocumentStreamRepository documentStreamRepository,
			IEntityThumbnailService entityThumbnailService,
			ICatalogClientFactory catalogClientFactory,
			StockEventSource log)
			: base(repository, log)
		{
			_itemRepository = itemRepository;
			_entityThumbnailService = entityThumbnailService;
			_documentStreamRepository = documentStreamRepository;
			// The catalog client is created once per service instance and reused for every catalog
			// stream fetch during update validation.
			_catalogClient = catalogClientFactory.Create();
		}

		/// <summary>
		/// A stream counts as a valid image only if thumbnail generation on it succeeds; any
		/// exception is turned into a critical result instead of propagating.
		/// </summary>
		private EntityValidationResult ValidateDocumentStreamAsImage(Document document, Stream stream)
		{
			// Rewinds first because the caller may already have read the stream.
			stream.Position = 0;

			try
			{
				_entityThumbnailService.GenerateThumbnail(stream, document?.Path);
			}
			catch
			{
				StockLog.DocumentCannotBeSavedAsImageBecauseConversionToImageFailed(document, Operation.Add);
				return Critical("CannotConverterImageTypeDocumentToRealImage");
			}
			finally
			{
				// Rewinds again, even after a failed conversion, so later consumers read the
				// content from the start.
				stream.Position = 0;
			}

			return Ok();
		}

		public EntityValidationResult ValidateBeforeAdd(Document document, Stream stream)
		{
			var result = base.ValidateBeforeAdd(document);
			// Stream rules run only when the base add checks found nothing critical.
			return result.IsCritical ? result : ValidateStreams(document, stream);
		}

		public EntityValidationResult ValidateBeforeUpdate(Document document, Stream stream)
		{
			// The base update check takes the id separately from the entity, so the document's own
			// Id is passed as that key.
			var result = base.ValidateBeforeUpdate(document.Id, document);
			return result.IsCritical ? result : ValidateStreams(document, stream);
		}

		/// <summary>
		/// Pairs each document with the stream returned by the ImportExport helper, cast as
		/// ImportExportDocument, then combines the per-document results with the base batch
		/// validation through AggregateCritical.
		/// </summary>
		protected override IDictionary<Document, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<Document> entities, Operation operation)
		{
			// Since we need to validate document vs stream, this validation is unfortunately done in this step instead of ValidateBeforeAddOrUpdate.
			return ValidateMany(entities.Select(x => (x, global::Eldatix.TorvaNia.Stock.Services.ImportExport.ImportExportDocumentValidationService.GetDocumentStream(x as global::Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportDocument))).ToArray(), operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(entities, operation));
		}

		[SuppressMessage("ReSharper", "AccessToModifiedClosure", Justification = "We do not modify them.")]
		private IDictionary<Document, EntityValidationResult> ValidateMany(IReadOnlyCollection<(Document Document, Stream Stream)> entities, Operation operation)
		{
			// A null or empty batch yields an empty result map and issues no queries.
			if (entities?.Any() != true)
			{
				return new Dictionary<Document, EntityValidationResult>();
			}

			// Generate ids and cache for all involved items.
			var itemIds = new HashSet<string>(entities.Select(x => x.Document.ItemId).Distinct());
			// Ids of the batch documents, used to load their stored versions for the update
			// comparison.
			var ids = new HashSet<string>(entities.Select(x => x.Document.Id));
			// Maps each existing item id to itself; the map is only used for key-existence checks
			// when adding.
			var itemsCache = _itemRepository.Get().Filter(itemIds, x => itemIds.Contains(x.Id), x => x.Id, itemIds.Contains).ToDictionary(x => x);

			// Load all documents, define various caches.
			var itemDocumentsCache = Repository.Get()
				.Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
				{
					x.Id,
					x.ItemId,
					x.DocumentType
				}, x => itemIds.Contains(x.ItemId))
				.ToArray()
				.Select(x => (x.Id, x.ItemId, x.DocumentType))
				.ToLookup(x => x.ItemId);
			// Stored ItemId and ReferenceType of batch documents, keyed by id; only the Update
			// branch reads it.
			var documentsCache = Repository.Get()
				.Filter(ids, x => ids.Contains(x.Id), x => new
				{
					x.Id,
					x.ItemId,
					x.ReferenceType
				}, x => ids.Contains(x.Id))
				.ToArray()
				.Select(x => (x.Id, x.ItemId, x.ReferenceType))
				.ToDictionary(x => x.Id);
			// Groups the batch's internal documents by item so two documents of the same type in
			// one request can be detected; external documents are left out of this lookup.
			var documentTypeCache = entities.Where(x => x.Document.ReferenceType == ReferenceType.Internal).Select(x => (x.Document.ItemId, x.Document.DocumentType, x.Document.Id)).ToLookup(x => x.ItemId);

			// Keys results by Document instance, so passing the same instance twice makes
			// ToDictionary throw.
			return entities.ToDictionary(
				x => x.Document,
				x =>
				{
					// Stream rules run only when the document rules found nothing critical.
					var validate = this.ValidateDocument(x.Document, operation, itemsCache, itemDocumentsCache, documentTypeCache, documentsCache);
					return validate.IsCritical ? validate : this.ValidateStreams(x.Document, x.Stream);
				});
		}

		/// <inheritdoc />
		protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Document entity, Operation operation)
		{
			// Document-specific rules run before the base rules, and the base rules are skipped
			// once a critical result appears.
			var result = ValidateDocument(entity, operation);
			return result.IsCritical ? result : base.OnValidateBeforeAddOrUpdate(entity, operation);
		}

		/// <summary>
		/// Null caches select the single-entity path, which queries repositories directly; non-null
		/// caches come from the batch path.
		/// </summary>
		private EntityValidationResult ValidateDocument(
			Document entity,
			Operation operation,
			Dictionary<string, string> items = null,
			ILookup<string, (string Id, string ItemId, DocumentType DocumentType)> itemDocuments = null,
			ILookup<string, (string ItemId, DocumentType DocumentType, string Id)> documentTypes = null,
			Dictionary<string, (string Id, string ItemId, ReferenceType ReferenceType)> existingDocuments = null)
		{
			// An empty ItemId is rejected early, before any lookup by item id.
			if (string.IsNullOrEmpty(entity.ItemId))
			{
				StockLog.NonExistentItem(entity.ItemId);
				return Critical("NonExistentItem");
			}

			// With no batch lookup, the null-conditional chain makes the count null and the
			// comparison false. Example: two internal Image documents for item A in one batch give
			// a count of 2, which is more than 1.
			if (entity.DocumentType != DocumentType.Other)
			{
				// Check if multiple images are in request for processing.
				var multipleImageButNotOtherType = documentTypes?[entity.ItemId].Count(x => x.DocumentType == entity.DocumentType) > 1;

				// Get document id that might have the same document type. An Id is required for validation error message to generate error on that specific document id
				var existingId = multipleImageButNotOtherType
									 ? entity.Id
									 : itemDocuments != null
										 ? itemDocuments[entity.ItemId].FirstOrDefault(x => x.Id != entity.Id && x.DocumentType == entity.DocumentType).Id
										 : Repository.Get().FirstOrDefault(document => document.Id != entity.Id && document.ItemId == entity.ItemId && document.DocumentType == entity.DocumentType)?.Id;

				// In case we have image in process for validation, validate there should not be an image with same document type in db.
				if (string.IsNullOrEmpty(existingId) == false && documentTypes != null)
				{
					// If the stored document of the same type is also in the batch with a
					// different type, it is being retyped in this request, so it is no conflict.
					// Example: stored D1 is an Image and the batch turns D1 into Other while
					// adding D2 as an Image, so D2's conflict with D1 is cleared.
					if (documentTypes[entity.ItemId].Any(x => x.Id == existingId && x.DocumentType != entity.DocumentType))
					{
						existingId = null;
					}
				}

				// In the duplicate-in-batch case existingId equals the entity's own Id, so the log
				// points at that document.
				if (multipleImageButNotOtherType || string.IsNullOrEmpty(existingId) == false)
				{
					StockLog.OnlyOneDocumentPerTypeOtherThanOtherIsAllowed(entity.Id, existingId, entity.ItemId);
					// Image duplicates get their own message key; every other type uses the
					// generic one.
					return Critical(entity.DocumentType == DocumentType.Image ? "ItemCannotHaveTwoDocumentsSetAsImage" : "OnlyOneDocumentPerTypeAllowed");
				}
			}

			// ShowOnSfi is checked before the type rule, so an external document that breaks both
			// rules reports only this error.
			if (entity.ReferenceType == ReferenceType.External && entity.ShowOnSfi)
			{
				StockLog.ShowOnSfiNotForExternalDocuments(Thread.CurrentPrincipal.GetCustomerId(), entity.ToString());
				return Critical("ShowOnSfiNotForExternalDocuments");
			}

			if (entity.ReferenceType == ReferenceType.External && entity.DocumentType != DocumentType.Other)
			{
				StockLog.ExternalDocumentsMustBeOfTypeOther(entity);
				return Critical("ExternalDocumentsMustBeOfTypeOther");
			}

			switch (operation)
			{
				// The batch path checks item existence against the preloaded item map, while the
				// single path queries the item repository.
				case Operation.Add:
					
					// If we have items in cache, this means validation is in many, else normal validation.
					if (items != null ? !items.ContainsKey(entity.ItemId) : _itemRepository.Get().Any(x => x.Id == entity.ItemId) == false)
					{
						StockLog.NonExistentItem(entity.ItemId);
						return Critical("NonExistentItem");
					}

					break;

				case Operation.Update:
					// The batch branch compares only ItemId and ReferenceType and does not fetch
					// stored streams when the type changes.
					if (existingDocuments != null)
					{
						//Means batch update validation
						var document = existingDocuments[entity.Id];
						if (document.ItemId != entity.ItemId || document.ReferenceType != entity.ReferenceType)
						{
							StockLog.OnlyNameAndSfiFlagCanBeChangedDuringDocumentUpdate(entity);
							return Critical("OnlyNameAndSfiFlagCanBeModified");
						}
					}
					else
					{
						var existingDocument = Repository.Get(entity.Id);
						// ItemId and ReferenceType of a stored document cannot change through an
						// update.
						if (existingDocument.ItemId != entity.ItemId || existingDocument.ReferenceType != entity.ReferenceType)
						{
							StockLog.OnlyNameAndSfiFlagCanBeChangedDuringDocumentUpdate(entity);
							return Critical("OnlyNameAndSfiFlagCanBeModified");
						}

						// When a stored document is retyped to Image, its stored content must
						// itself convert to an image.
						if (existingDocument.DocumentType != entity.DocumentType)
						{
							if (entity.DocumentType == DocumentType.Image)
							{
								try
								{
									// A CatalogId that is not null and not the literal
									// "#FromCatalog#" selects the catalog by CatalogId and Path;
									// otherwise the stream is read from the document stream
									// repository by entity id.
									if(existingDocument.CatalogId != null  && existingDocument.CatalogId != "#FromCatalog#")
									{
										// Result blocks on the async call, and any failure
										// surfaces as an exception caught below; using disposes
										// the stream after validation.
										using (var stream = _catalogClient.GetCatalogDocumentStreamAsync(existingDocument.CatalogId, existingDocument.Path).Result)
										{
											var streamResult = ValidateDocumentStreamAsImage(entity, stream);
											if (streamResult.IsCritical)
											{
												return streamResult;
											}
										}
									}
									// Not Catalog then validate on SF document.
									else
									{
										using (var stream = _documentStreamRepository.GetAsync(entity.Id).Result)
										{
											var streamResult = ValidateDocumentStreamAsImage(entity, stream);
											if (streamResult.IsCritical)
											{
												return streamResult;
											}
										}
									}
								}
								catch
								{
									// Conversion failures are already handled inside
									// ValidateDocumentStreamAsImage, so this covers failures in
									// fetching or disposing the stream; the document name replaces
									// the {{DOCUMENT_NAME}} placeholder.
									StockLog.DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe(entity, Operation.Update);
									return Critical("DocumentCannotBeUpdatedWhenTheStreamIsNotAvailable", new Dictionary<string, string> { { "{{DOCUMENT_NAME}}", entity.Name } });
								}
							}
						}
					}

					break;
			}

			return Ok();
		}

		/// <summary>
		/// Enforces stream presence by reference type. An Image is converted only when a stream is
		/// present, so an external Image with no stream passes here.
		/// </summary>
		private EntityValidationResult ValidateStreams(Document document, Stream stream)
		{
			if (document.ReferenceType == ReferenceType.External && stream != null)
			{
				StockLog.ExternalDocumentsCannotHaveStreams(document);
				return Critical("ExternalDocumentsCannotHaveStreams");
			}

			if (document.ReferenceType == ReferenceType.Internal && stream == null)
			{
				StockLog.InternalDocumentsMustHaveStreams(document);
				return Critical("InternalDocumentsMustHaveStreams");
			}

			if (document.DocumentType == DocumentType.Image)
			{
				// Validate for empty image.
				if (stream != null)
				{
					var streamResult = ValidateDocumentStreamAsImage(document, stream);
					if (streamResult.IsCritical)
					{
						return streamResult;
					}
				}
			}

			return Ok();
		}

		/// <inheritdoc />
		IDictionary<Document, EntityValidationResult> IManyEntitiesValidationService<Document>.ValidateBeforeAddMany(IReadOnlyCollection<Document> entities) => base.ValidateBeforeAddMany(entities);

		/// <inheritdoc />
		IDictionary<Document, EntityValidationResult> IManyEntitiesValidationService<Document>.ValidateBeforeUpdateMany(IReadOnlyCollection<Document> entities) => base.ValidateBeforeUpdateMany(entities);

		/// <inheritdoc />
		IDictionary<Document, EntityValidationResult> IManyEntitiesValidationService<Document>.ValidateBeforeDeleteMany(IReadOnlyCollection<Document> entities) => base.ValidateBeforeDeleteMany(entities);
	}
}
