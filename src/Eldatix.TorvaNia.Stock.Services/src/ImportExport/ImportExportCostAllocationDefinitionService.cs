/*
 * Adapts stored cost allocation definitions to their import/export form and back. A level is
 * identified by a level type name plus a set external ID, rather than by its stored level IDs.
 * MapEntity gets the type name and set external ID from LevelId when reading. SetupManyInstances
 * resolves that pair to LevelId and InternalLevelId during import. MapWrappedEntity then carries
 * InternalLevelId into the stored entity on add. The single-item overrides wrap their argument in
 * a one-element array and call the batch method. Each batch add, update and delete call to the
 * administration service runs in its own named unit of work.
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
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationDefinitionService :
        	DataTransferStorageServiceWrapper<CostAllocationDefinition, ImportExportCostAllocationDefinition>, 
        	IImportExportCostAllocationDefinitionService
    {
        private readonly ICostAllocationLevelIdStore _costAllocationLevelIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Casts the base Service to the administration interface, which provides the batch
        /// AddMany, UpdateMany and DeleteMany calls.
        /// </summary>
        private IAdministrationCostAllocationDefinitionService CostAllocationDefinitionService =>
            (IAdministrationCostAllocationDefinitionService) Service;

        public ImportExportCostAllocationDefinitionService(
            ICostAllocationDefinitionService service,
            ICostAllocationLevelIdStore costAllocationLevelIdStore,
            ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator) : base(service, objectCopier)
        {
            _costAllocationLevelIdStore = costAllocationLevelIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportCostAllocationDefinition> GetMany()
        {
            return Get().ToArray();
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationDefinition> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // The property list comes from the first instance only, so every instance in the batch
            // is treated as having the same imported columns; an empty batch throws here.
            var includedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // Maps each import/export object back to the imported instance it came from, so the
            // returned dictionary is keyed by source instance.
            var instancesCache = instances.ToDictionary(x => (ImportExportCostAllocationDefinition)x.Instance, x => x);
            return SetupMany(instancesCache.Keys, includedProperties)
                .ToDictionary(x => instancesCache[x.Key], x =>
                {
                    var value = x.Value;
                    // The level is resolved only when a type name is given. The type name and
                    // SetExternalId are looked up together, so the same type name with a different
                    // set gives a different level.
                    if (!String.IsNullOrEmpty(value.LevelTypeName))
                    {
                        value.LevelId = _costAllocationLevelIdStore.GetLevelId(value.LevelTypeName, value.SetExternalId);
                        value.InternalLevelId = _costAllocationLevelIdStore.GetLevelInternalId(value.LevelTypeName, value.SetExternalId);
                    }
                    return value;
                });
        }

        public override ImportExportCostAllocationDefinition SetupInstance(
            IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] {importedInstance}).Single().Value;
        }

        public override void Add(ImportExportCostAllocationDefinition instance)
        {
            AddMany(new[] { instance });
        }

        /// <summary>
        /// The id argument is not used, and true is returned no matter what UpdateMany does.
        /// </summary>
        public override bool Update(ImportExportCostAllocationDefinition instance, string id)
        {
            UpdateMany(new[] { instance });
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationDefinitionService.AddMany"))
            {
                // ToArray forces every mapping, including the InternalLevelId copy, to run before
                // the unit of work is disposed.
                CostAllocationDefinitionService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(
                $"{nameof(ImportExportCostAllocationDefinitionService)}.{nameof(UpdateMany)}"))
            {
                // Passes the import/export objects as they are, without MapWrappedEntity, so the
                // InternalLevelId copy in that method does not happen on update.
                CostAllocationDefinitionService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Single throws when the id matches no definition, or more than one.
            DeleteMany( new [] {Get().Single( x => x.Id == id )});
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            // Ids go into a set, so duplicate requests collapse and the filter predicates can
            // check membership quickly.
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
            // The matching stored definitions are fetched before the unit of work begins; only the
            // delete call runs inside it.
            using (_unitOfWorkConfigurator.BeginUnitOfWork(
                $"{nameof(ImportExportCostAllocationDefinitionService)}.{nameof(DeleteMany)}"))
            {
                CostAllocationDefinitionService.DeleteMany(entitiesToDelete);
            }
        }

        protected override CostAllocationDefinition MapWrappedEntity(
            ImportExportCostAllocationDefinition importExportEntity)
        {
            var value = base.MapWrappedEntity(importExportEntity);
            // After the base mapping, InternalLevelId is copied over explicitly, so the stored
            // definition gets the value resolved in SetupManyInstances.
            value.InternalLevelId = importExportEntity.InternalLevelId;
            return value;
        }

        protected override ImportExportCostAllocationDefinition MapEntity(CostAllocationDefinition entity)
        {
            var value = base.MapEntity(entity);
            // LevelId is the only input for both lookups, so a definition exports the level type
            // name and set external ID of its stored level.
            value.LevelTypeName = _costAllocationLevelIdStore.GetLevelTypeName(entity.LevelId);
            value.SetExternalId = _costAllocationLevelIdStore.GetCASetExternalId(entity.LevelId);
            return value;
        }

    }
}
