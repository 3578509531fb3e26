/*
 * Carries the state of a domain upload step on top of AsyncWorkflowContext. It holds thirteen
 * IDataTransferStorage properties, one for each daily-use, stock or access control entity type,
 * plus the SFI synchronization data transfer context, the upload result and a blob id. Every
 * property is a plain settable auto-property with no initializer, so each stays null until a
 * caller assigns it.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using AccessControl;
    using AccessControl.DailyUse;
    using Domain.Model.Synchronization;
    using Domain.Services.Contracts;
    using Eldatix.TorvaNia.Synchronization.Infrastructure;
    using Stock;
    using Stock.DailyUse;

    internal class UploadDomainContext : AsyncWorkflowContext
    {
        public IDataTransferStorage<DailyUseStockLocation> StockLocationsStorage { get; set; }

        public IDataTransferStorage<DailyUseStorageModule> StorageModulesStorage { get; set; }

        public IDataTransferStorage<ItemLocationQuantity> ItemLocationQuantityStorage { get; set; }

        public IDataTransferStorage<DailyUseItemDeviceAssignment> ItemDeviceAssignmentStorage { get; set; }

        public IDataTransferStorage<DailyUseItemLocationAssignment> ItemLocationAssignmentStorage { get; set; }

        public IDataTransferStorage<ItemActionQuantity> ItemActionQuantitiesStorage { get; set; }

        public IDataTransferStorage<DailyUseSerializedItemInstance> SerializedItemStorage { get; set; }

        public IDataTransferStorage<DailyUseSerializedItemInstanceComment> SerializedItemInstanceCommentStorage { get; set; }

        public IDataTransferStorage<DailyUseCodeEntity> CodeEntityStorage { get; set; }

        public IDataTransferStorage<DailyUseUserKey> UserKeyStorage { get; set; }

        public IDataTransferStorage<DailyUseItemActionList> ItemActionListStorage { get; set; }

        public IDataTransferStorage<DailyUseItemAction> ItemActionStorage { get; set; }

        public IDataTransferStorage<UserView> UserViewStorage { get; set; }

        /// <summary>
        /// Kept separate from the per-type storages and, like them, has no default value.
        /// </summary>
        public SfiSynchronizationDataTransferContext SynchronizationContext { get; set; }

        /// <summary>
        /// Null until a step assigns an UploadEntitiesResult.
        /// </summary>
        public UploadEntitiesResult UploadResult { get; set; }

        /// <summary>
        /// A plain string with no format check; both null and empty values are accepted.
        /// </summary>
        public string BlobId { get; set; }
    }
}
