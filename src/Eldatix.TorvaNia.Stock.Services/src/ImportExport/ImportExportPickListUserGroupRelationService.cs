/*
 * Converts pick-list user-group relations between stored and import/export form. The user-group id
 * store is filled in the constructor, before any lookup. It then turns group names into ids on
 * import and ids back into names on export. The pick-list id store does the same between the pick
 * list's external and internal ids, reusing the PickListId field for both.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;


namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportPickListUserGroupRelationService : DataTransferStorageServiceWrapper<PickListUserGroupRelation, ImportExportPickListUserGroupRelation>,
        IImportExportPickListUserGroupRelationService
    {
        private readonly IAccessControlUserGroupIdStore _userGroupIdStore;
        private readonly IPickListIdStore _pickListIdStore;

        public ImportExportPickListUserGroupRelationService(IPickListUserGroupRelationService service,
            IAccessControlUserGroupIdStore userGroupIdStore, IPickListIdStore pickListIdStore, ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _userGroupIdStore = userGroupIdStore;
            _pickListIdStore = pickListIdStore;
            // Called once per service instance, so later name and id lookups find the store ready.
            _userGroupIdStore.FillIfRequired();
        }

        public override ImportExportPickListUserGroupRelation SetupInstance(Domain.Services.Contracts.IImportedInstance importedInstance)
        {
            var pickListUserGroupRelation = Setup((ImportExportPickListUserGroupRelation)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));

            // An empty group name leaves UserGroupId as Setup copied it, and an empty PickListId
            // is likewise left unchanged.
            if (!string.IsNullOrEmpty(pickListUserGroupRelation.UserGroupName))
            {
                pickListUserGroupRelation.UserGroupId = _userGroupIdStore.GetUserGroupId(pickListUserGroupRelation.UserGroupName);
            }

            if (!string.IsNullOrEmpty(pickListUserGroupRelation.PickListId))
            {
                pickListUserGroupRelation.PickListId = _pickListIdStore.GetItemId(pickListUserGroupRelation.PickListId);
            }

            return pickListUserGroupRelation;
        }

        protected override ImportExportPickListUserGroupRelation MapEntity(PickListUserGroupRelation entity)
        {
            var instance = base.MapEntity(entity);
            // Export replaces the stored group id with the group's name from the store.
            instance.UserGroupName = _userGroupIdStore.GetUserGroupName(entity.UserGroupId);
            instance.PickListId = _pickListIdStore.GetItemExternalId(entity.PickListId);

            return instance;
        }
    }
}
