/*
 * Converts pick-list user relations between stored and import/export form. The user id store is
 * filled in the constructor. On import, SetupInstance resolves ImportExportUserName to UserId and
 * swaps the pick-list external id in PickListId for the internal id. On export, MapEntity puts the
 * user name and external pick-list id back through the same stores.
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
    public sealed class ImportExportPickListUserRelationService : DataTransferStorageServiceWrapper<PickListUserRelation, ImportExportPickListUserRelation>, IImportExportPickListUserRelationService
    {
        private readonly IAccessControlUserIdStore _userIdStore;
        private readonly IPickListIdStore _pickListIdStore;

        public ImportExportPickListUserRelationService(IPickListUserRelationService service, IAccessControlUserIdStore userIdStore,
            IPickListIdStore pickListIdStore, ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _userIdStore = userIdStore;
            _pickListIdStore = pickListIdStore;
            // Filled once per instance, before SetupInstance or MapEntity can look anything up.
            _userIdStore.FillIfRequired();
        }

        public override ImportExportPickListUserRelation SetupInstance(Domain.Services.Contracts.IImportedInstance importedInstance)
        {
            var pickListUserRelation = Setup((ImportExportPickListUserRelation)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));

            // Rows without a user name or pick-list id keep the values Setup copied.
            if (!string.IsNullOrEmpty(pickListUserRelation.ImportExportUserName))
            {
                pickListUserRelation.UserId = _userIdStore.GetUserId(pickListUserRelation.ImportExportUserName);
            }

            if (!string.IsNullOrEmpty(pickListUserRelation.PickListId))
            {
                pickListUserRelation.PickListId = _pickListIdStore.GetItemId(pickListUserRelation.PickListId);
            }

            return pickListUserRelation;
        }

        protected override ImportExportPickListUserRelation MapEntity(PickListUserRelation entity)
        {
            var instance = base.MapEntity(entity);
            // Export writes the name from GetUserNameParsed, while import looks users up with
            // GetUserId using that same name field.
            instance.ImportExportUserName = _userIdStore.GetUserNameParsed(entity.UserId);
            instance.PickListId = _pickListIdStore.GetItemExternalId(entity.PickListId);

            return instance;
        }
    }
}
