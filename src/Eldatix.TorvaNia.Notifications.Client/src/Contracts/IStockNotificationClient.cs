using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IStockNotificationClient
    {
        void NotifyDeviceLocked(string userName, string deviceId);

        void NotifyDeviceUnlocked(string userName, string deviceId);

        Task NotifyDeviceOnlineAsync(string userName, string deviceId, CancellationToken cancellationToken);

        void NotifyConfirmationOfDeviceLockFailed(string userName, string deviceId);

        Task NotifySynchronizationFinishedAsync(string userName, CancellationToken cancellationToken);

        Task NotifySynchronizationFailedAsync(string userName, string reason, CancellationToken cancellationToken);

        void NotifyDevicesDeleted(string userName, string[] deviceIds);

        void NotifyItemDeviceAssignmentsDeleted(string userName, string[] itemDeviceAssignmentIds);

        void NotifyStorageDevicesDeleted(string userName, string[] storageDeviceIds);

        void NotifyStorageModulesDeleted(string userName, string[] storageModuleIds);

        void NotifyStockLocationsDeleted(string userName, string[] stockLocationIds);

        void NotifyItemLocationAssignmentsDeleted(string userName, string[] itemLocationAssignmentIds);

        void NotifyServiceListsDeleted(string userName, string[] serviceListIds);

        void NotifyTransferListsDeleted(string userName, string[] tranferListIds);

        void NotifyInventoriesClosed(string userName, string[] inventoryIds);

        void NotifyManyCategoriesChanged(int customerId, IReadOnlyCollection<string> categoryIds);

        void NotifyItemOverviewExportPrepared(string userName, object exportData);

        void NotifySerializedItemOverviewExportPrepared(string userName, object exportData);

        void NotifyPickedItemsOverviewExportPrepared(string userName, object exportData);

        void NotifyStockOptimizationOverviewExportPrepared(string userName, object exportData);

        void NotifyStockOptimizationTaskCompleted(string snapshotId, string owner, int customerId);

        void NotifyStockOptimizationTaskFailed(string snapshotId, string owner, int customerId);

        void NotifyStockOptimizationTaskCanceled(string snapshotId, string owner, int customerId);

        void NotifyStockOptimizationSimulationTaskCompleted(string snapshotId, string owner, int customerId);

        void NotifyStockOptimizationSimulationTaskFailed(string snapshotId, string owner, int customerId);

        void NotifyEmailSendFailed(string userName, string itemId, string reason);

        void NotifyPriceUpdateTaskCompleted(string snapshotId, string owner, int customerId);

        void NotifyPriceUpdateTaskFailed(string snapshotId, string owner, int customerId);

        void NotifyUserAnonymizationTaskCompleted(string snapshotId, string owner, int customerId);

        void NotifyUserAnonymizationTaskFailed(string snapshotId, string owner, int customerId);
    }
}
