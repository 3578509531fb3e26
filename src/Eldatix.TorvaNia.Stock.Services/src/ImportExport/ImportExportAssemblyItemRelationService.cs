/*
 * Adapts stored assembly item relations to their import/export form and back, swapping item IDs
 * for item external IDs through the item ID store. Reading goes through MapEntity, which adds the
 * external IDs. Importing goes through SetupManyInstances, which turns non-empty external IDs back
 * into item IDs. The single-item Add, Update, Delete and SetupInstance overrides each wrap their
 * argument in a one-element array and call the batch method. Adds run inside a unit of work and
 * are mapped to the stored type. Updates pass the import/export objects straight to the relation
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportAssemblyItemRelationService :
        	DataTransferStorageServiceWrapper<AssemblyItemRelation, ImportExportAssemblyItemRelation>, 
        	IImportExportAssemblyItemRelationService
    {
        private readonly IItemIdStore _itemIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Casts the base Service to the relation service type so the batch AddMany, UpdateMany and
        /// DeleteMany calls can be reached.
        /// </summary>
        private IAssemblyItemRelationService RelationManyService => (IAssemblyItemRelationService) Service;

        public ImportExportAssemblyItemRelationService(
            IAssemblyItemRelationService service,
            IItemIdStore itemIdStore,
            ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator) : base(service, objectCopier)
        {
            _itemIdStore = itemIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportAssemblyItemRelation> GetMany()
        {
            return Get().ToArray();
        }

        public override void Add(ImportExportAssemblyItemRelation instance)
        {
            AddMany(new[] { instance });
        }

        /// <summary>
        /// The id argument is ignored, and the result is always true; the instance itself goes to
        /// UpdateMany.
        /// </summary>
        public override bool Update(ImportExportAssemblyItemRelation instance, string id)
        {
            UpdateMany(new[] { instance });
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportAssemblyItemRelationService.AddMany"))
            {
                // Each import/export object is mapped back to a stored relation before the batch
                // add, and ToArray makes sure the mapping runs inside the unit of work.
                RelationManyService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            RelationManyService.UpdateMany(entities);
        }

        public override bool Delete(string id)
        {
            // Single throws if no relation has this id, or if more than one does.
            DeleteMany( new [] {Get().Single( x => x.Id == id )});
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            // The set removes duplicate ids and gives quick lookups for the filter predicates.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var entitiesToDelete = Service.Get()
            							.Filter
            							(
            								ids,
            							 	x => ids.Contains(x.Id),
            							 	x => x,
            							 	x => ids.Contains(x.Id)
            							 )
            							 .ToArray();
            RelationManyService.DeleteMany(entitiesToDelete);
        }

        public override ImportExportAssemblyItemRelation SetupInstance(
            IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportAssemblyItemRelation> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // Only the first instance is used to find which properties were imported, so the whole
            // batch is treated as having the same columns; an empty batch throws here.
            var includedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Maps each import/export object to its imported instance, so each setup result can be
            // keyed by its source; two instances with the same object would throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportAssemblyItemRelation)x.Instance, x => x);
            return SetupMany(instancesCache.Keys, includedProperties)
                .ToDictionary(x => instancesCache[x.Key], x =>
                {
                    var value = x.Value;
                    // An external ID is resolved only when present, so an empty one leaves the
                    // AssemblyId that setup already set.
                    if (!String.IsNullOrEmpty(value.AssemblyExternalId))
                    {
                        value.AssemblyId = _itemIdStore.GetItemId(value.AssemblyExternalId);
                    }
                    if (!String.IsNullOrEmpty(value.AssemblyItemExternalId))
                    {
                        value.AssemblyItemId = _itemIdStore.GetItemId(value.AssemblyItemExternalId);
                    }
                    return value;
                });
        }

        protected override ImportExportAssemblyItemRelation MapEntity(AssemblyItemRelation entity)
        {
            var value = base.MapEntity(entity);
            // Both item IDs of the stored relation are turned into external IDs, so exported rows
            // refer to items by their external keys.
            value.AssemblyExternalId = _itemIdStore.GetItemExternalId(entity.AssemblyId);
            value.AssemblyItemExternalId = _itemIdStore.GetItemExternalId(entity.AssemblyItemId);
            return value;
        }

    }
}
