/*
 * Turns stock-administration events into notification posts. Each public method packs its
 * arguments into a parameter object and hands it to PostNotification or PostNotificationAsync,
 * both inherited from AdministrationNotificationClientBase, which gets the name
 * "StockNotifications" from the constructor. The methods keep no state of their own and check
 * nothing, so null or empty arguments go to the base unchanged. Several methods build identically
 * shaped parameters from identical argument lists, so the payloads alone do not tell those
 * notifications apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    /// <summary>
    /// The constructor is public, so code may create further instances besides the shared Instance.
    /// </summary>
    public class StockNotificationClient : AdministrationNotificationClientBase, IStockNotificationClient
    {
        /// <summary>
        /// This is built on first use of Value. Because the Instance initializer below reads Value,
        /// the client is actually created while the type's static fields are initialized.
        /// </summary>
        private static readonly Lazy<IStockNotificationClient> _instance = new Lazy<IStockNotificationClient>(() => new StockNotificationClient());

        /// <summary>
        /// Static field initializers run in textual order, so this line must stay below _instance.
        /// Placed above it, _instance would still be null here and type initialization would fail.
        /// </summary>
        public static IStockNotificationClient Instance = _instance.Value;

        public StockNotificationClient() :
            base("StockNotifications")
        { }

        /// <summary>
        /// The single device id is wrapped in a one-element array so single and bulk notifications
        /// share the UserEntityIdsParameter shape. A null deviceId gives an array holding one null,
        /// not a null array.
        /// </summary>
        public void NotifyDeviceLocked(string userName, string deviceId)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = new[] { deviceId } });
        }

        public void NotifyDeviceUnlocked(string userName, string deviceId)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = new[] { deviceId } });
        }

		/// <summary>
		/// The base's task is returned directly rather than awaited, so callers must await it to
		/// observe failures. Anything PostNotificationAsync throws before returning a task escapes
		/// this call itself.
		/// </summary>
		public Task NotifyDeviceOnlineAsync(string userName, string deviceId, CancellationToken cancellationToken)
		{
			return PostNotificationAsync(new UserDeviceParameter()
			{
				UserName = userName,
				DeviceId = deviceId
			}, cancellationToken);
		}

		public void NotifyConfirmationOfDeviceLockFailed(string userName, string deviceId)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = new[] { deviceId } });
        }

		/// <summary>
		/// Only UserName is set on the parameter.
		/// </summary>
		public Task NotifySynchronizationFinishedAsync(string userName, CancellationToken cancellationToken)
		{
			return PostNotificationAsync(new UserEmptyParameter()
			{
				UserName = userName
			}, cancellationToken);
		}

		/// <summary>
		/// The failure reason travels in Message, passed as is even when null or empty.
		/// </summary>
		public Task NotifySynchronizationFailedAsync(string userName, string reason, CancellationToken cancellationToken)
		{
			return PostNotificationAsync(new UserTextParameter()
			{
				UserName = userName,
				Message = reason
			}, cancellationToken);
		}

        /// <summary>
        /// The caller's array is assigned as Ids with no filtering here, so an empty array posts no
        /// ids.
        /// </summary>
        public void NotifyDevicesDeleted(string userName, string[] deviceIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = deviceIds });
        }

        public void NotifyItemDeviceAssignmentsDeleted(string userName, string[] itemDeviceAssignmentIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = itemDeviceAssignmentIds });
        }

        public void NotifyStorageDevicesDeleted(string userName, string[] storageDeviceIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = storageDeviceIds });
        }

        public void NotifyStorageModulesDeleted(string userName, string[] storageModuleIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = storageModuleIds });
        }

        public void NotifyStockLocationsDeleted(string userName, string[] stockLocationIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = stockLocationIds });
        }

        public void NotifyItemLocationAssignmentsDeleted(string userName, string[] itemLocationAssignmentIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = itemLocationAssignmentIds });
        }

        public void NotifyServiceListsDeleted(string userName, string[] serviceListIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = serviceListIds });
        }

        public void NotifyTransferListsDeleted(string userName, string[] tranferListIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = tranferListIds });
        }

        public void NotifyInventoriesClosed(string userName, string[] inventoryIds)
        {
            PostNotification(new UserEntityIdsParameter() { UserName = userName, Ids = inventoryIds });
        }

        /// <summary>
        /// Unlike the user-scoped methods, this one is keyed by customer id. ToArray snapshots the
        /// collection, so later changes to categoryIds do not reach the posted data. A null
        /// categoryIds throws ArgumentNullException before anything is posted.
        /// </summary>
        public void NotifyManyCategoriesChanged(int customerId, IReadOnlyCollection<string> categoryIds)
        {
            PostNotification(new ObjectArrayCustomerParameter
            {
                CustomerId = customerId,
                Data = categoryIds.ToArray()
            });
        }

        /// <summary>
        /// The export payload goes through untyped as Data; the three export methods below do the
        /// same.
        /// </summary>
        public void NotifyItemOverviewExportPrepared(string userName, object exportData)
        {
            PostNotification(new UserObjectParameter() { UserName = userName, Data = exportData });
        }

		public void NotifySerializedItemOverviewExportPrepared(string userName, object exportData)
		{
			PostNotification(new UserObjectParameter() { UserName = userName, Data = exportData });
		}

		public void NotifyPickedItemsOverviewExportPrepared(string userName, object exportData)
		{
			PostNotification(new UserObjectParameter() { UserName = userName, Data = exportData });
		}

		public void NotifyStockOptimizationOverviewExportPrepared(string userName, object exportData)
		{
			PostNotification(new UserObjectParameter() { UserName = userName, Data = exportData });
		}

		/// <summary>
		/// snapshotId becomes Id, paired with owner and customerId. The task outcome methods below
		/// build the same IDWithOwnerParameter.
		/// </summary>
		public void NotifyStockOptimizationTaskCompleted(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyStockOptimizationTaskFailed(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyStockOptimizationTaskCanceled(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyStockOptimizationSimulationTaskCompleted(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyStockOptimizationSimulationTaskFailed(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		/// <summary>
		/// The item id goes into Data and the reason into Message.
		/// </summary>
		public void NotifyEmailSendFailed(string userName, string itemId, string reason)
		{
			PostNotification(new UserObjectMessageParameter()
			{
				UserName = userName,
				Data = itemId,
				Message = reason
			});
		}

		public void NotifyPriceUpdateTaskCompleted(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyPriceUpdateTaskFailed(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyUserAnonymizationTaskCompleted(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}

		public void NotifyUserAnonymizationTaskFailed(string snapshotId, string owner, int customerId)
		{
			PostNotification(new IDWithOwnerParameter { Id = snapshotId, Owner = owner, CustomerId = customerId });
		}
	}
}
