/*
 * Converts pick-list cost-allocation relations between their stored form and the import/export
 * form. On import, SetupInstance turns the cost-allocation step, set external id and value text
 * into level and definition ids, and turns the pick-list external id into an internal id. On
 * export, MapEntity does the reverse through the same id stores, and Query fixes the row order.
 * The level is looked up before the definition, because the definition lookup needs the level's
 * type name.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportPickListCARelationService: DataTransferStorageServiceWrapper<PickListCARelation, ImportExportPickListCARelation>, IImportExportPickListCARelationService
    {
        private readonly ICostAllocationLevelIdStore _caLevelIdStore;
        private readonly ICostAllocationDefinitionIdStore _caDefinitionStore;
        private readonly IPickListIdStore _pickListIdStore;

        public ImportExportPickListCARelationService(IPickListCARelationService service, ICostAllocationLevelIdStore caLevelIdStore, 
            ICostAllocationDefinitionIdStore caDefinitionStore, IPickListIdStore pickListIdStore, ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _caLevelIdStore = caLevelIdStore;
            _caDefinitionStore = caDefinitionStore;
            _pickListIdStore = pickListIdStore;
        }

        public override ImportExportPickListCARelation SetupInstance(Domain.Services.Contracts.IImportedInstance importedInstance)
        {
            var pickListCARelation = Setup((ImportExportPickListCARelation)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));

            // Without a step, no level or definition is looked up, so CALevelId and CADefinitionId
            // keep whatever Setup copied from the imported row.
            if (!string.IsNullOrEmpty(pickListCARelation.CostAllocationStep))
            {
                pickListCARelation.CALevelId = _caLevelIdStore.GetLevelId(pickListCARelation.CostAllocationStep, 
                    pickListCARelation.CostAllocationSetExternalId);

                // The definition is found from the imported value text, narrowed by the type name
                // of the level just resolved and by the set external id.
                pickListCARelation.CADefinitionId = _caDefinitionStore.
                    GetDefinitionId(pickListCARelation.Value, _caLevelIdStore.GetLevelTypeName(pickListCARelation.CALevelId), 
                    pickListCARelation.CostAllocationSetExternalId);
            }

            //Default custom value only for Text-level or custom-value-allowed CADefinition
            pickListCARelation.Value = _caDefinitionStore.IsCustomValueAllowed(pickListCARelation.CADefinitionId)
                || _caLevelIdStore.IsTextLevel(pickListCARelation.CALevelId)
                ? pickListCARelation.Value : null;

            // PickListId arrives holding the pick list's external id and is overwritten in place
            // with the internal id.
            if (!string.IsNullOrEmpty(pickListCARelation.PickListId))
            {
                pickListCARelation.PickListId = _pickListIdStore.GetItemId(pickListCARelation.PickListId);
            }

            return pickListCARelation;
        }

        protected override ImportExportPickListCARelation MapEntity(PickListCARelation entity)
        {
            var instance = base.MapEntity(entity);
            instance.CostAllocationStep = _caLevelIdStore.GetLevelTypeName(entity.CALevelId);
            instance.CostAllocationSetExternalId = _caLevelIdStore.GetCASetExternalId(entity.CALevelId);

            // A definition that allows custom values exports a non-blank stored value as is.
            // Otherwise, or when that value is blank, the definition's own value name is exported,
            // or null if the name lookup returns nothing.
            if (!string.IsNullOrEmpty(entity.CADefinitionId))
            {
                instance.Value = _caDefinitionStore.IsCustomValueAllowed(entity.CADefinitionId) && !string.IsNullOrWhiteSpace(instance.Value)
                    ? instance.Value
                    : _caDefinitionStore.GetDefinitionNames(entity.CADefinitionId)?.value;
            }

            instance.PickListId = _pickListIdStore.GetItemExternalId(entity.PickListId);

            return instance;
        }

        protected override IQueryable<PickListCARelation> Query(IQueryable<PickListCARelation> queryable)
        {
            // Sorting by pick list and then by Order keeps each pick list's relations together and
            // in sequence in the export.
            return base.Query(queryable).OrderBy(x => x.PickListId).ThenBy(x => x.Order);
        }
    }
}
