/*
 * Converts pick-list item relations between stored and import/export form by swapping ids through
 * two id stores. On import, SetupInstance turns the item external id into ItemId and replaces the
 * pick-list external id held in PickListId with the internal id. On export, MapEntity writes both
 * external ids back.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportPickListItemRelationService: DataTransferStorageServiceWrapper<PickListItemRelation, ImportExportPickListItemRelation>, IImportExportPickListItemRelationService
    {
        private readonly IItemIdStore _itemIdStore;
        private readonly IPickListIdStore _pickListIdStore;

        public ImportExportPickListItemRelationService(IPickListItemRelationService service, IItemIdStore itemIdStore, IPickListIdStore pickListIdStore, ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _itemIdStore = itemIdStore;
            _pickListIdStore = pickListIdStore;
        }

        public override ImportExportPickListItemRelation SetupInstance(Domain.Services.Contracts.IImportedInstance importedInstance)
        {
            var pickListItemRelation = Setup((ImportExportPickListItemRelation)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));

            // Empty external ids are skipped, which leaves ItemId and PickListId as Setup copied
            // them.
            if (!string.IsNullOrEmpty(pickListItemRelation.ItemExternalId))
            {
                pickListItemRelation.ItemId = _itemIdStore.GetItemId(pickListItemRelation.ItemExternalId);
            }

            if (!string.IsNullOrEmpty(pickListItemRelation.PickListId))
            {
                pickListItemRelation.PickListId = _pickListIdStore.GetItemId(pickListItemRelation.PickListId);
            }

            return pickListItemRelation;
        }

        protected override ImportExportPickListItemRelation MapEntity(PickListItemRelation entity)
        {
            var instance = base.MapEntity(entity);

            // Both ids are looked up on export without any check, so whatever the stores return
            // for an unknown id, including null, is exported.
            instance.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);
            instance.PickListId = _pickListIdStore.GetItemExternalId(entity.PickListId);

            return instance;
        }
    }
}
