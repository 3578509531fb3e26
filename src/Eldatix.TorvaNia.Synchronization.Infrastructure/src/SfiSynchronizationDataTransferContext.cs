using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// The domain changes a terminal uploads: its stock locations, storage modules, assignments,
    /// quantities, action lists, serialized items, codes, user keys and users. Each null storage
    /// leaves its entity type out. Entity types are registered, and so consumed, with the entities
    /// others refer to first: storage modules before stock locations, action lists before their
    /// actions and quantities, serialized items before their comments.
    /// </summary>
    public sealed class SfiSynchronizationDataTransferContext : DataTransferContextBase
    {
        public SfiSynchronizationDataTransferContext(
            IDataTransferStorage<DailyUseStockLocation> stockLocationStorage,
            IDataTransferStorage<ItemLocationQuantity> itemLocationQuantityStorage,
            IDataTransferStorage<DailyUseItemDeviceAssignment> itemDeviceAssignmentStorage,
            IDataTransferStorage<DailyUseItemLocationAssignment> itemLocationAssignmentStorage,
            IDataTransferStorage<ItemActionQuantity> itemActionQuantityStorage,
            IDataTransferStorage<DailyUseSerializedItemInstance> serializedItemStorage,
            IDataTransferStorage<DailyUseSerializedItemInstanceComment> serializedItemCommentStorage,
            IDataTransferStorage<DailyUseCodeEntity> codeEntityStorage,
            IDataTransferStorage<DailyUseUserKey> userKeyStorage,
            IDataTransferStorage<DailyUseItemActionList> itemActionListStorage,
            IDataTransferStorage<DailyUseItemAction> itemActionStorage,
            IDataTransferStorage<UserView> userViewStorage,
            IDataTransferStorage<DailyUseStorageModule> storageModuleStorage) : base("Stock")
        {
            if (storageModuleStorage != null)
                RegisterEntity(new DailyUseStorageModuleEntityConfiguration(storageModuleStorage));

            if (stockLocationStorage != null)
                RegisterEntity(new DailyUseStockLocationEntityConfiguration(stockLocationStorage));

            if (itemDeviceAssignmentStorage != null)
                RegisterEntity(new DailyUseItemDeviceAssignmentEntityConfiguration(itemDeviceAssignmentStorage));

            if (itemLocationAssignmentStorage != null)
                RegisterEntity(new DailyUseItemLocationAssignmentEntityConfiguration(itemLocationAssignmentStorage));

            if (itemLocationQuantityStorage != null)
                RegisterEntity(new ItemLocationQuantityEntityConfiguration(itemLocationQuantityStorage));

            if (codeEntityStorage != null)
                RegisterEntity(new DailyUseCodeEntityConfiguration(codeEntityStorage));

            if (userViewStorage != null)
                RegisterEntity(new UserViewEntityConfiguration(userViewStorage, new EmptyValidationService<UserView>()));

            if (userKeyStorage != null)
                RegisterEntity(new DailyUseUserKeyConfiguration(userKeyStorage));

            if (itemActionListStorage != null)
                RegisterEntity(new DailyUseItemActionListEntityConfiguration(itemActionListStorage));

            if (itemActionStorage != null)
                RegisterEntity(new DailyUseItemActionEntityConfiguration(itemActionStorage));

            if (itemActionQuantityStorage != null)
                RegisterEntity(new ProcessedQuantityEntityConfiguration(itemActionQuantityStorage));

            if (serializedItemStorage != null)
                RegisterEntity(new DailyUseSerializedItemInstanceEntityConfiguration(serializedItemStorage));

            if (serializedItemCommentStorage != null)
                RegisterEntity(new DailyUseSerializedItemInstanceCommentEntityConfiguration(serializedItemCommentStorage));
        }
    }
}
