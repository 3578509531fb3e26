/*
 * Adapts the generic entity-thumbnail storage to importing and exporting thumbnails of
 * cost-allocation definitions, translating between a thumbnail's EntityId and the definition's
 * value, level type name and set external id through the id store. Reads pass through Query, which
 * keeps only rows of the CostAllocationDefinition type whose EntityId the store knows, and
 * MapEntity, which fills the three name fields. Imports first run SetupManyInstances to stamp the
 * type, MIME type and resolved EntityId. Single-item Add, Update and Delete then forward to their
 * batch forms, and each batch opens its own unit of work around the call to the wrapped service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationDefinitionThumbnailService
        : DataTransferStorageServiceWrapper<EntityThumbnail, ImportExportCostAllocationDefinitionThumbnail>, IImportExportCostAllocationDefinitionThumbnailService
    {
        private readonly ICostAllocationDefinitionIdStore _costAllocationDefinitionIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Casts the base Service back to the IEntityThumbnailService given to the constructor,
        /// which exposes the batch add, update and delete methods.
        /// </summary>
        private IEntityThumbnailService EntityThumbnailService => (IEntityThumbnailService)Service;

        public ImportExportCostAllocationDefinitionThumbnailService(
            IEntityThumbnailService service,
            ICostAllocationDefinitionIdStore costAllocationDefinitionIdStore,
            ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator
        )
            : base(service, objectCopier)
        {
            _costAllocationDefinitionIdStore = costAllocationDefinitionIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> GetMany()
        {
            return Get().ToArray();
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationDefinitionThumbnail> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // Imported properties are read from the first instance only and applied to the whole
            // batch, so all instances must share them; an empty collection makes First throw.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Keys are the wrapped instances, so each result of SetupMany can be traced back to
            // its IImportedInstance; the same instance appearing twice makes ToDictionary throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportCostAllocationDefinitionThumbnail)x.Instance, x => x);
            return SetupMany(instancesCache.Keys, importedProperties).ToDictionary(x => instancesCache[x.Key], x =>
            {
                var item = x.Value;
                item.EntityType = "CostAllocationDefinition";
                item.MimeType = "image/png";
                // EntityId is looked up only when both value and level type name are present;
                // otherwise it keeps whatever SetupMany set.
                if (!string.IsNullOrEmpty(item.DefinitionValue) && !string.IsNullOrEmpty(item.LevelTypeName))
                {
                    item.EntityId = _costAllocationDefinitionIdStore.GetDefinitionId(item.DefinitionValue, item.LevelTypeName,  item.SetExternalId);
                }

                return item;
            });
        }
        public override ImportExportCostAllocationDefinitionThumbnail SetupInstance(IImportedInstance importedInstance)
        {
            // Single throws unless the batch yields exactly one entry.
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public override void Add(ImportExportCostAllocationDefinitionThumbnail instance)
        {
            AddMany(new[] { instance });
        }

        public override bool Update(ImportExportCostAllocationDefinitionThumbnail instance, string id)
        {
            // Returns true whatever the batch did; the id argument is not passed on.
            UpdateMany(new[] { instance });
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationDefinitionThumbnailService.AddMany"))
            {
                // Entities are mapped to the stored type before adding, whereas UpdateMany passes
                // them to the wrapped service as they are.
                EntityThumbnailService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportCostAllocationDefinitionThumbnailService) + "." + nameof(UpdateMany)))
            {
                EntityThumbnailService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Single throws if no thumbnail visible through Query has that id, or if more than one
            // does.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Reloads the stored thumbnails for the given ids before the unit of work opens, so
            // the wrapped service deletes its own entities rather than the import/export copies.
            var source = Service.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id)).ToArray();
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportCostAllocationDefinitionThumbnailService) + "." + nameof(DeleteMany)))
            {
                EntityThumbnailService.DeleteMany(source);
            }
        }

        protected override ImportExportCostAllocationDefinitionThumbnail MapEntity(EntityThumbnail entity)
        {
            ImportExportCostAllocationDefinitionThumbnail importExportEntity = base.MapEntity(entity);
            (string DefinitionValue, string LevelTypeName, string SetExternalId)? definitionNames = _costAllocationDefinitionIdStore.GetDefinitionNames(entity.EntityId);
            importExportEntity.DefinitionValue = definitionNames?.DefinitionValue;
            importExportEntity.LevelTypeName = definitionNames?.LevelTypeName;
            importExportEntity.SetExternalId = definitionNames?.SetExternalId;
            return importExportEntity;
        }

        protected override IQueryable<EntityThumbnail> Query(IQueryable<EntityThumbnail> queryable)
        {
            queryable = queryable.Where(x =>
                x.EntityType == "CostAllocationDefinition");
            // The id list is fetched each time a query is built and applied as a Contains filter,
            // so a thumbnail of the right type whose EntityId is not in the store is left out.
            IReadOnlyCollection<string> validIds = _costAllocationDefinitionIdStore.GetIds();
            queryable = queryable.Where(x => validIds.Contains(x.EntityId));
            return base.Query(queryable);
        }
    }
}
