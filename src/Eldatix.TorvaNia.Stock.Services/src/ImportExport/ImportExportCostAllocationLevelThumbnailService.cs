/*
 * Exposes thumbnails attached to cost allocation levels for import and export, on top of the
 * generic entity thumbnail service. Queries are limited to thumbnails whose entity type is
 * CostAllocationLevel and whose entity id is in the id store's list of level ids. On export each
 * thumbnail's entity id is turned into a level type name and set external id; on import that pair
 * is resolved back to a level id, and the entity type and MIME type are fixed. Single-item
 * operations delegate to the batch methods, and each batch write runs its domain call inside a
 * named unit of work.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationLevelThumbnailService : 
        DataTransferStorageServiceWrapper<EntityThumbnail, ImportExportCostAllocationLevelThumbnail>,
        IImportExportCostAllocationLevelThumbnailService
    {
        /// <summary>
        /// Maps a level id to and from its level type name and set external id, and supplies the
        /// list of level ids used by Query.
        /// </summary>
        private readonly ICostAllocationLevelIdStore _costAllocationLevelIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;
        /// <summary>
        /// Typed view of the base Service; the cast holds because the constructor passes an
        /// IEntityThumbnailService to the base.
        /// </summary>
        private IEntityThumbnailService EntityThumbnailService => (IEntityThumbnailService)Service;

        public ImportExportCostAllocationLevelThumbnailService(IEntityThumbnailService service,
            ICostAllocationLevelIdStore costAllocationLevelIdStore,
            ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _costAllocationLevelIdStore = costAllocationLevelIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// Copies the base Get results into a new list and returns it wrapped read-only.
        /// </summary>
        public IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> GetMany()
        {
            var instances = new List<ImportExportCostAllocationLevelThumbnail>();

            instances.AddRange(Get());

            return new ReadOnlyCollection<ImportExportCostAllocationLevelThumbnail>(instances);
        }

        public override void Add(ImportExportCostAllocationLevelThumbnail instance)
        {
            AddMany(new[] { instance });
        }

        /// <summary>
        /// The id argument is not used; true is returned once UpdateMany completes.
        /// </summary>
        public override bool Update(ImportExportCostAllocationLevelThumbnail instance, string id)
        {
            UpdateMany(new[] { instance } );

            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationLevelThumbnailService.AddMany"))
            {
                // Wrappers are mapped back to EntityThumbnail objects with MapWrappedEntity before
                // the batch reaches the thumbnail service.
                EntityThumbnailService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
        {
            // Unlike AddMany, the wrappers are passed to the thumbnail service without
            // MapWrappedEntity.
            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportCostAllocationLevelThumbnailService)}.{nameof(UpdateMany)}"))
                EntityThumbnailService.UpdateMany(entities);
        }

        public override bool Delete(string id)
        {
            // Single throws when no exported thumbnail has this id or when several do; the match
            // is deleted as a one-item batch.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });

            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // The stored thumbnails are read and narrowed to the given ids outside the unit of
            // work; only the delete itself runs inside it.
            EntityThumbnail[] existingEntities = Service.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportCostAllocationLevelThumbnailService)}.{nameof(DeleteMany)}"))
                EntityThumbnailService.DeleteMany(existingEntities);
        }

        public override ImportExportCostAllocationLevelThumbnail SetupInstance(IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        /// <summary>
        /// First() throws on empty input; the imported property keys of the first instance apply to
        /// the whole batch, and the cache lets each SetupMany result be matched back to its
        /// imported instance.
        /// </summary>
        public IDictionary<IImportedInstance, ImportExportCostAllocationLevelThumbnail> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // Firstly, we retrieve the keys used for setting up the ImportExportCostAllocationLevelThumbnail instances.
            string[] useKeysInSetup = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // We need to cache the imported instances with their actual thumbnail because we will lose the
            // reference from the called instance when calling SetupMany.
            Dictionary<ImportExportCostAllocationLevelThumbnail, IImportedInstance> instancesCache = instances
                .ToDictionary(x => (ImportExportCostAllocationLevelThumbnail)x.Instance, x => x);

            return SetupMany(instancesCache.Keys.ToArray(), useKeysInSetup)
                .ToDictionary(x => instancesCache[x.Key], x =>
                {
                    ImportExportCostAllocationLevelThumbnail instance = x.Value;

                    // Every imported thumbnail is tagged as a cost allocation level PNG; the
                    // entity type matches the filter in Query, so these rows are the ones Query
                    // returns on export.
                    instance.EntityType = "CostAllocationLevel";
                    instance.MimeType = "image/png";

                    // EntityId is resolved from the level type name together with the set external
                    // id, and only when a name was imported; without one it keeps the value
                    // SetupMany left.
                    if (!string.IsNullOrEmpty(instance.LevelTypeName))
                    {
                        instance.EntityId = _costAllocationLevelIdStore.GetLevelId(instance.LevelTypeName, instance.SetExternalId);
                    }

                    return instance;
                });
        }

        protected override ImportExportCostAllocationLevelThumbnail MapEntity(EntityThumbnail entity)
        {
            ImportExportCostAllocationLevelThumbnail mapEntity = base.MapEntity(entity);
            // Both exported keys come from the same EntityId, the inverse of the GetLevelId lookup
            // done in SetupManyInstances.
            mapEntity.LevelTypeName = _costAllocationLevelIdStore.GetLevelTypeName(entity.EntityId);
            mapEntity.SetExternalId = _costAllocationLevelIdStore.GetCASetExternalId(entity.EntityId);
            return mapEntity;
        }

        protected override IQueryable<EntityThumbnail> Query(IQueryable<EntityThumbnail> queryable)
        {
            // Thumbnails of other entity types are dropped first, then those whose entity id is
            // not in the store's level id list, before the base query runs.
            queryable = queryable.Where(x => x.EntityType == "CostAllocationLevel");
            // The id list is read once per Query call and captured by the filter expression below.
            IReadOnlyCollection<string> validIds = _costAllocationLevelIdStore.GetIds();
            queryable = queryable.Where(x => validIds.Contains(x.EntityId));
            return base.Query(queryable);
        }
    }
}
