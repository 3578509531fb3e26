/*
 * Adapts stored Document records of reference type Item into ImportExportDocument rows for the
 * import/export pipeline, and writes imported rows back as documents. Reads query the document
 * service, keep item documents only and map them in memory. Writes map each row to a Document and
 * pass the whole batch to the document service inside a named unit of work. Single-entity methods
 * wrap their argument in a one-element array and call the matching batch method. Import
 * preparation merges each imported row over its stored counterpart and resolves item ids from
 * external ids through the item id store.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    /// <summary>
    /// The <see cref="Eldatix.TorvaNia.Stock.Services.ImportExport.ImportExportExternalDocumentService"/> class implements <see cref="Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport.IImportExportExternalDocumentService"/>.
    /// </summary>
    public class ImportExportExternalDocumentService : IImportExportExternalDocumentService
    {
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Translates between item ids, internal ids and external ids, both when preparing imported
        /// rows and when mapping stored documents back.
        /// </summary>
        private readonly IItemIdStore _itemIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public ImportExportExternalDocumentService(IDocumentService documentService, IItemIdStore itemIdStore, IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            this._documentService = documentService;
            this._itemIdStore = itemIdStore;
            this._unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        ///  Add item - provide concrete implementation for concrete entity
        /// </summary>
        /// <param name="item"></param>
        public void Add(ImportExportDocument item)
        {
            ((IManyEntitiesService<ImportExportDocument>)this).AddMany(new [] { item });
        }

        public void AddMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Mapping happens before the unit of work opens, so the stored Path is taken from each
            // row's RemotePath and both types are forced to PdfLink and Item.
            Document[] documents = entities.Select(Map).ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportExternalDocumentService.AddMany"))
            {
                ((IManyEntitiesService<Document>)this._documentService).AddMany(documents);
            }
        }

        /// <summary>
        /// Get all unique ids of item documents from the storage
        /// </summary>
        /// <returns></returns>
        public string[] GetIds()
        {
            // Distinct collapses repeated ids, so the array holds each item document id once.
            return _documentService.Get().Where(x => x.ReferenceType == Eldatix.TorvaNia.Stock.Lookups.ReferenceType.Item).Select(x => x.Id).Distinct().ToArray();
        }

        /// <summary>
        ///  Count all the rows in the storage
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            // Counting goes through Get, so every item document is mapped in memory, with an
            // external id lookup each, before being counted.
            return ((IDataTransferStorage<ImportExportDocument>)this).Get().Count();
        }

        /// <summary>
        /// Delete a single row from the storage
        /// Example: Delete a link with the Id = 12gh0807hy345768j7867
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Delete(string id)
        {
            // Single throws if no stored item document has this id, so DeleteMany is reached only
            // for an existing row.
            var current = ((IDataTransferStorage<ImportExportDocument>)this).Get().Single(x => x.Id == id);

            ((IManyEntitiesService<ImportExportDocument>)this).DeleteMany(new[] { current });

            // The result is true whenever DeleteMany returns without throwing.
            return true;
        }

        public bool Delete(ImportExportDocument instance)
        {
            ((IManyEntitiesService<ImportExportDocument>)this).DeleteMany(new[] { instance });

            return true;
        }

        /// <summary>
        ///  Get all rows from the storage some of them can be not resolved
        /// </summary>
        /// <returns></returns>
        public IQueryable<ImportExportDocument> Get()
        {
            // AsEnumerable ends the store query after the ReferenceType filter; mapping and any
            // query later applied to the returned IQueryable run in memory over the mapped rows.
            return this._documentService.Get().Where(x => x.ReferenceType == Eldatix.TorvaNia.Stock.Lookups.ReferenceType.Item).AsEnumerable().Select(Map).AsQueryable();
        }

        /// <summary>
        /// Get all entities
        /// </summary>
        /// <returns></returns>
        public IReadOnlyCollection<ImportExportDocument> GetMany()
        {
            List<ImportExportDocument> result = new List<ImportExportDocument>();
            // Filled from this class's own Get, so the list holds only item documents, already
            // mapped.
            result.AddRange(((IDataTransferStorage<ImportExportDocument>)this).Get());

            return result;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Only ids are used; the rows to delete are the stored documents with these ids, and
            // ids with no stored document are skipped.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var documents = this._documentService.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id)).ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportExternalDocumentService.DeleteMany"))
            {
                ((IManyEntitiesService<Document>)this._documentService).DeleteMany(documents);
            }
        }

        /// <summary>
        /// ConfigureTransferInstance data import specific logic
        /// </summary>
        /// <param name="importedInstance"></param>
        /// <returns></returns>
        public ImportExportDocument SetupInstance(IImportedInstance importedInstance)
        {
            // Single assumes SetupManyInstances returns exactly one entry for the one instance
            // passed in.
            return this.SetupManyInstances(new List<IImportedInstance> { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportDocument> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property names come from the first instance only and apply to the whole
            // batch; First throws on an empty collection.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Keyed by the wrapped document so each prepared result can be traced back to its
            // imported instance; two instances wrapping the same document make ToDictionary throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportDocument)x.Instance, x => x);

            return this.SetupMany(instancesCache.Keys, importedProperties).ToDictionary(x => instancesCache[x.Key], x =>
            {
                var document = x.Value;
                document.ReferenceType = Eldatix.TorvaNia.Stock.Lookups.ReferenceType.Item;
                // A blank Path falls back to RemotePath, for example a row with Path "" and a
                // RemotePath set keeps that RemotePath as its Path.
                document.Path = string.IsNullOrEmpty(document.Path) ? document.RemotePath : document.Path;
                document.DocumentType = Eldatix.TorvaNia.Stock.Lookups.DocumentType.PdfLink;

                // Without an external item id the row's ItemId and ItemInternalId stay as
                // SetupMany produced them.
                if (!string.IsNullOrEmpty(document.ItemExternalId))
                {
                    document.ItemId = _itemIdStore.GetItemId(document.ItemExternalId);
                    document.ItemInternalId = _itemIdStore.GetItemInternalIdByExternalId(document.ItemExternalId);
                }
                return document;
            });
        }


        protected IDictionary<ImportExportDocument, ImportExportDocument> SetupMany(IReadOnlyCollection<ImportExportDocument> instances, string[] importedProperties)
        {
            // Null ids are left out, so only rows that already carry an id are matched against
            // storage.
            var existingIds = new HashSet<string>(instances.Select(x => x.Id).Where(x => x != null));
            var existingEntities = this._documentService.Get()
                .Filter(existingIds, x => existingIds.Contains(x.Id), x => x, x => existingIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            return instances.ToDictionary(
                x => (ImportExportDocument)x,
                instance =>
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (string.IsNullOrEmpty(instance?.Id) || !existingEntities.TryGetValue(instance.Id, out var entity))
                    {
                        // Rows with no id or no stored match come back as the same object, with no
                        // merge.
                        return instance;
                    }

                    var result = new ImportExportDocument();

                    // ReSharper disable once PossibleNullReferenceException
                    new ObjectCopier(true).CopyProperties(entity, result);
                    // Stored values are copied first and imported values second, so only the
                    // imported properties override what is already stored.
                    new ObjectCopier(true, 2).CopyProperties(instance, result, importedProperties);
                    // IsDeleted is always taken from the imported row, whatever the stored
                    // document holds.
                    result.IsDeleted = instance.IsDeleted;

                    return result;
                });
        }

        /// <summary>
        /// Update item - provide concrete implementation for concrete entity
        /// </summary>
        /// <param name="item"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Update(ImportExportDocument item, string id)
        {
            ((IManyEntitiesService<ImportExportDocument>)this).UpdateMany(new[] { item });

            // The result is true whenever UpdateMany returns without throwing.
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // The cache is keyed by stored Id and built from Id and Path only, for the entities
            // being updated.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var documentCache = this._documentService.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.Path }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            var documents = entities.Select(document =>
            {
                // Create mapping to Document even if path has not been changed.
                // Path is now managed and formatted in Stock (Service or DB), do not try to build it from RemotePath
                if(documentCache.TryGetValue(document.Id, out var entity))
                {
                    document.Path = document.Path;
                }

                // Map writes the row's RemotePath as the stored Path.
                return Map(document);
            }).ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportExternalDocumentService.UpdateMany"))
            {
                ((IManyEntitiesService<Document>)this._documentService).UpdateMany(documents);
            }
        }

        /// <summary>
        /// ItemExternalId is not part of the stored Document; only ItemId and ItemInternalId carry
        /// the item link.
        /// </summary>
        private Document Map(ImportExportDocument document)
        {
            return new Document
            {
                Id = document.Id,
                IsDeleted = document.IsDeleted,
                Name = document.Name,
                DocumentType = Eldatix.TorvaNia.Stock.Lookups.DocumentType.PdfLink,
                ReferenceType = Eldatix.TorvaNia.Stock.Lookups.ReferenceType.Item,
                Path = document.RemotePath,
                CatalogId = document.CatalogId,
                ItemId = document.ItemId,
                ItemInternalId = document.ItemInternalId,
                ShowOnSfi = document.ShowOnSfi,
            };
        }

        /// <summary>
        /// The stored Path comes back as RemotePath, and ItemExternalId is looked up from ItemId;
        /// ItemInternalId is not copied back.
        /// </summary>
        private ImportExportDocument Map(Document document)
        {
            return new ImportExportDocument
            {
                Id = document.Id,
                ItemExternalId = _itemIdStore.GetItemExternalId(document.ItemId),
                IsDeleted = document.IsDeleted,
                Name = document.Name,
                DocumentType = document.DocumentType,
                ReferenceType = document.ReferenceType,
                RemotePath = document.Path,
                CatalogId = document.CatalogId,
                ItemId = document.ItemId,
                ShowOnSfi = document.ShowOnSfi,
            };
        }
    }
}
