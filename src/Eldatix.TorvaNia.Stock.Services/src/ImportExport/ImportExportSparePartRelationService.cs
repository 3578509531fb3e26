/*
 * Exposes spare-part relations for import and export by wrapping ISparePartRelationService and
 * converting between stored relations and their import/export form. Single-item Add, Update and
 * Delete are routed to the batch methods, and each batch write runs inside its own unit of work.
 * On export, MapEntity replaces the internal item and spare-part ids with external ids taken from
 * the item id store. On import, SetupManyInstances does the reverse, resolving external ids back
 * to internal ids before the relations are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportSparePartRelationService : DataTransferStorageServiceWrapper<SparePartRelation, ImportExportSparePartRelation>, IImportExportSparePartRelationService
    {
        private readonly IItemIdStore _itemIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// The cast holds for instances built by this class's constructor, which passes an
        /// ISparePartRelationService to the base as the wrapped service.
        /// </summary>
        private ISparePartRelationService RelationManyService { get { return (ISparePartRelationService)Service; } }

        public ImportExportSparePartRelationService(ISparePartRelationService service, IItemIdStore itemIdStore, ObjectCopier objectCopier, IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _itemIdStore = itemIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportSparePartRelation> GetMany()
        {
            return Get().ToArray();
        }

        public override void Add(ImportExportSparePartRelation instance)
        {
            AddMany(new[] {instance});
        }

        public override bool Update(ImportExportSparePartRelation instance, string id)
        {
            // The id argument is not used, and the method returns true once UpdateMany returns.
            UpdateMany(new[] {instance});
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportSparePartRelationService.AddMany"))
            {
                RelationManyService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportSparePartRelationService.UpdateMany"))
            {
                RelationManyService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Single throws if no stored relation, or more than one, has this id.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            // A HashSet makes duplicate ids in the input count once.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // The matching stored relations are loaded before the unit of work is opened, and only
            // the write runs inside it.
            var items = Service.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id)).ToArray();
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportSparePartRelationService.DeleteMany"))
            {
                RelationManyService.DeleteMany(items);
            }
        }

        public override ImportExportSparePartRelation SetupInstance(IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportSparePartRelation> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported properties are read from the first instance and applied to the whole
            // batch, so an empty collection makes First throw.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Keys each result back to its imported instance; two imported instances wrapping the
            // same relation object make ToDictionary throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportSparePartRelation)x.Instance, x => x);
            return SetupMany(instancesCache.Keys, importedProperties).ToDictionary(x => instancesCache[x.Key], x =>
            {
                var instance = x.Value;
                // A null or empty external id leaves ItemId as SetupMany produced it instead of
                // looking it up.
                if (!string.IsNullOrEmpty(instance.ItemExternalId))
                {
                    instance.ItemId = _itemIdStore.GetItemId(instance.ItemExternalId);
                }

                if (!string.IsNullOrEmpty(instance.SparePartExternalId))
                {
                    instance.SparePartId = _itemIdStore.GetItemId(instance.SparePartExternalId);
                }

                return instance;
            });
        }

        protected override ImportExportSparePartRelation MapEntity(SparePartRelation entity)
        {
            var instance = base.MapEntity(entity);
            // Each internal id is swapped for its external id, so exported data references items
            // the way import expects to find them in SetupManyInstances.
            instance.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);
            instance.SparePartExternalId = _itemIdStore.GetItemExternalId(entity.SparePartId);
            return instance;
        }
    }
}
