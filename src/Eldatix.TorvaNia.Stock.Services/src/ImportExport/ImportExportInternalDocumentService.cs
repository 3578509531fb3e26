/*
 * Keeps item-level import/export documents in step with stored documents and their binary content,
 * translating between ImportExportDocument and the stored Document type in both directions. Writes
 * go through the document service inside named units of work, and content bytes go separately
 * through the stream service. Reads filter to item-referenced documents and fetch each one's
 * content from either the catalog client or the stream service. Before writing, SetupManyInstances
 * merges imported values onto stored records and resolves item ids from external ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Catalog.Client;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportInternalDocumentService : IImportExportInternalDocumentService
	{
		private readonly IDocumentService _documentService;
		private readonly IDocumentStreamService _streamService;
        private readonly IItemIdStore _itemIdStore;
        private readonly CatalogClient _catalogClient;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;


		public ImportExportInternalDocumentService(
			IDocumentService documentService,
			IDocumentStreamService streamService,
            IItemIdStore itemIdStore,
            IUnitOfWorkConfigurator unitOfWorkConfigurator
        )
        {
			_documentService = documentService;
			_streamService = streamService;
            _itemIdStore = itemIdStore;
            // The catalog client is built from its factory here, not injected; it is only used to
            // read content for documents that carry a catalog id.
            _catalogClient = new CatalogClientFactory()
                .Create();
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }



        public void Add(ImportExportDocument item)
		{
			// Map also normalises item.Path in place, so the caller's object sees the derived
			// path.
			var document = Map(item);
			_documentService.Add(document);
			// The id comes from the stored document after Add, and the stream upload that follows
			// is keyed by item.Id.
			item.Id = document.Id;
			UploadDocumentStream(item);
        }

        public void AddMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Keys are the caller's objects, so each import item stays paired with the Document
            // built from it.
            var items = entities
                .Select(x => new { imported = x, newDocument = Map(x) })
                .ToDictionary(x => x.imported, x => x.newDocument);

            using (this._unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportInternalDocumentService) + "." + nameof(AddMany)))
                this._documentService.AddMany(items.Values);

            // Copies each stored document back onto its import item, so values held on the stored
            // side after insert (such as Id) are on the items before their streams are uploaded.
            foreach (var item in items)
                new ObjectCopier(true).CopyProperties(item.Value, item.Key);

            // Streams go in a second unit of work, after the document insert's unit of work has
            // been disposed.
            using (this._unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportInternalDocumentService) + "." + nameof(AddMany) + "-streams"))
                this.UploadDocumentStreamMany(entities);
        }

        public int Count()
        {
			// Counts in memory: Get maps every item document, which downloads each document's
			// content.
			return Get().Count();
        }

		public bool Delete(string id)
		{
            // Single throws if no item document, or more than one, has this id.
            this.DeleteMany(new[] { Get().Single(x => x.Id == id) });
			return true;
		}

        public bool Delete(ImportExportDocument instance)
        {
            this.DeleteMany(new[] { instance });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Deletion acts on the stored records reloaded by id, not on the passed objects.
            var dbItems = this._documentService.Get().Filter(ids, x => ids.Contains(x.Id)).ToArray();

            using (this._unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportInternalDocumentService) + "." + nameof(DeleteMany)))
                this._documentService.DeleteMany(dbItems);
        }

        public IQueryable<ImportExportDocument> Get()
		{
            // Only the ReferenceType filter runs against the store; mapping runs in memory and
            // reads each document's stream, so AsQueryable here wraps already-loaded objects.
            return _documentService.Get()
                .Where(x => x.ReferenceType == ReferenceType.Item)
                .AsEnumerable()
                .Select(Map)
                .AsQueryable();
        }

		public string[] GetIds()
		{
			return _documentService
                .Get()
                .Where(x=> x.ReferenceType == ReferenceType.Item)
                .Select(x => x.Id)
                .Distinct()
                .ToArray();
        }


        public IReadOnlyCollection<ImportExportDocument> GetMany()
		{
			var documents = new List<ImportExportDocument>();
			documents.AddRange(Get());

			return documents;
		}

        public ImportExportDocument SetupInstance(IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Values.Single();
        }

        public IDictionary<IImportedInstance, ImportExportDocument> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property list is taken from the first instance alone and applied to all
            // of them; an empty collection makes First throw.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            var instancesCache = instances.ToDictionary(x => (ImportExportDocument)x.Instance, x => x);

            return SetupMany(instancesCache.Keys, importedProperties)
                .ToDictionary(x => instancesCache[x.Key], x =>
                {
                    var result = x.Value;
                    // Every prepared instance becomes item-referenced, and its item ids are
                    // resolved only when an external id is present.
                    result.ReferenceType = ReferenceType.Item;
                    if (!string.IsNullOrEmpty(result.ItemExternalId))
                    {
                        result.ItemId = this._itemIdStore.GetItemId(result.ItemExternalId);
                        result.ItemInternalId = this._itemIdStore.GetItemInternalIdByExternalId(result.ItemExternalId);
                    }

                    return result;
                });
        }

        protected IDictionary<ImportExportDocument, ImportExportDocument> SetupMany(IReadOnlyCollection<ImportExportDocument> instances, string[] importedProperties)
        {
            // Instances with a null id cannot match a stored record and are returned unchanged
            // below.
            var existingIds = new HashSet<string>(instances.Select(x => x.Id).Where(x => x != null));
            var existingEntities = this._documentService.Get().Filter(existingIds, x => existingIds.Contains(x.Id)).ToDictionary(x => x.Id);
            return instances.ToDictionary(x => x, instance =>
            {
                // New or unknown instances come back as the same object; only matches found in
                // storage are merged.
                if (string.IsNullOrEmpty(instance?.Id) || !existingEntities.TryGetValue(instance.Id, out var storageInstance))
                    return instance;

                var storageImportExportInstance = new ImportExportDocument();
                // The result starts as a full copy of the stored record, then the next step
                // overlays only the imported properties, to a recursion depth of two.
                new ObjectCopier(true).CopyProperties(storageInstance, storageImportExportInstance);

                new ObjectCopier(true, maximalRecursionDepth: 2).CopyProperties(instance, storageImportExportInstance, importedProperties);
                // IsDeleted always follows the import, whether or not it is among the imported
                // properties.
                storageImportExportInstance.IsDeleted = instance.IsDeleted;

                return storageImportExportInstance;
            });
        }

        public bool Update(ImportExportDocument item, string id)
		{
            this.UpdateMany(new[] { item });
			return true;
		}

        public void UpdateMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Content is uploaded before the document records are updated, each in its own unit of
            // work.
            using (this._unitOfWorkConfigurator.BeginUnitOfWork("ImportExportExternalDocumentService." + nameof(UpdateMany) + "-Streams"))
                this.UploadDocumentStreamMany(entities);

            // Map normalises each entity's Path before the stored records are built.
            var existing = entities.Select(Map).ToArray();
            using (this._unitOfWorkConfigurator.BeginUnitOfWork("ImportExportExternalDocumentService." + nameof(UpdateMany)))
                this._documentService.UpdateMany(existing);
        }

        private void UploadDocumentStream(ImportExportDocument document)
        {
            using (var stream = new MemoryStream(document.Data))
            {
                // Blocks on the asynchronous upload; the memory stream wraps the document's bytes
                // and is disposed after the upload finishes.
                this._streamService.AddAsync(document.Id, document, stream).Wait();
            }
        }

        private void UploadDocumentStreamMany(IReadOnlyCollection<ImportExportDocument> documents)
        {
            // Each document is passed as a Document together with its byte array for a single bulk
            // upload.
            this._streamService.AddManyAsync(documents.Select(x => ((Document)x, x.Data)).ToArray()).Wait();
        }

        private Document Map(ImportExportDocument document)
        {
            // An empty path becomes ItemId + "." + Name; for example ItemId "42" and Name
            // "spec.pdf" give "42.spec.pdf".
            document.Path = string.IsNullOrEmpty(document.Path)
                ? string.IsNullOrEmpty(document.Path)
                    ? document.ItemId + "." + document.Name
                    : document.Path
                : document.Path;
            // A leading "Id." prefix is removed; for example Id "7" and Path "7.spec.pdf" leave
            // "spec.pdf".
            if (document.Path?.StartsWith(document.Id + ".") ?? false)
                document.Path = document.Path.Substring((document.Id + ".").Length);

            // CatalogId is always null here, so documents written through this service take their
            // content from the stream service when read back.
            return new Document
            {
                Id = document.Id,
                IsDeleted = document.IsDeleted,
                Name = document.Name,
                DocumentType = document.DocumentType,
                ReferenceType = ReferenceType.Item,
                Path = document.Path,
                CatalogId = null,
                ItemId = document.ItemId,
                ItemInternalId = document.ItemInternalId,
                ShowOnSfi = document.ShowOnSfi
            };
        }

        private ImportExportDocument Map(Document document)
        {
            byte[] data = null;
            // A failed download is logged, and the document is still returned with Data left null.
            try
            {
                using (var stream = this.GetDocumentStream(document))
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    data = memoryStream.ToArray();
                }
            }
            catch
            {
                StockEventSource.AdministrationLog.StreamForTheDocumentCannotBeDownloaded(document);
            }

            return new ImportExportDocument
            {
                Id = document.Id,
                ItemExternalId = this._itemIdStore.GetItemExternalId(document.ItemId),
                IsDeleted = document.IsDeleted,
                Name = document.Name,
                DocumentType = document.DocumentType,
                ReferenceType = document.ReferenceType,
                Path = document.Path,
                Data = data,
                CatalogId = document.CatalogId,
                ItemId = document.ItemId,
                ShowOnSfi = document.ShowOnSfi
            };
        }

        private Stream GetDocumentStream(Document document)
        {
            Stream result = null;
            try
            {
                //Get the document stream from the catalog only if it was imported from it previously; otherwise from the stream service
                if (document.CatalogId != null && document.CatalogId != "#FromCatalog#")
                {
                    result = this._catalogClient.GetCatalogDocumentStreamAsync(document.CatalogId, document.Path).Result;

                }
            }
            catch
            {
                // If the catalog read throws, the stream service is tried instead.
                result = this._streamService.GetAsync(document.Id).Result;
            }
            finally
            {
                // Runs on every path, so a null catalog result, or no catalog id at all, also
                // falls back to the stream service.
                result = result ?? this._streamService.GetAsync(document.Id).Result;
            }

            return result;
        }
	}

}
