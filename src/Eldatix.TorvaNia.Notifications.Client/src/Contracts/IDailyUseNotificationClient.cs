/*
 * Declares the notification surface around dispensing and device operation. It covers dispense and
 * item dispense states, location, door and Rolo events, reader and scanner input, update status,
 * external authentication, and device synchronization and lock state. Most members return nothing.
 * The synchronization, lock and structure-change members return a Task and take a cancellation
 * token. Item and location members identify their target by item id, location id and a location
 * rule string.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Notifications;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IDailyUseNotificationClient
    {
        void NotifyDispenseStarted();

        /// <summary>
        /// count is nullable, so implementations must accept calls without a count; the same holds
        /// for the four dispense members that follow.
        /// </summary>
        void NotifyItemDispenseInProgress(string itemId, string locationId, string locationRule, int? count);

        void NotifyItemDispenseCompleted(string itemId, string locationId, string locationRule, int? count);

        void NotifyItemDispenseCancelled(string itemId, string locationId, string locationRule, int? count);

        void NotifyItemDispenseFailed(string itemId, string locationId, string locationRule, int? count);

        void NotifyItemDispenseFailedMissingPosition(string itemId, string locationId, string locationRule, int? count);

        void NotifyDispensingAreaOpened();

        void NotifyDispenseFinished(object eventContext);

        void NotifyFetchInProgress(string itemId, string locationId);

        void NotifyLocationUnlocked(string itemId, string locationId, string locationRule);

        void NotifyLocationLocked(string itemId, string locationId, string locationRule);

        void NotifyLocationClosed(string itemId, string locationId, string locationRule, object eventContext);

        void NotifyLocationCode(string itemId, string locationId, string locationRule, string code);

        void NotifyLocationOpened(string itemId, string locationId, string locationRule);

        void NotifyVendingMachineActionCanceled();

        /// <summary>
        /// Extra details travel as a string-to-string dictionary next to the message, the same
        /// shape NotifyCustomVendingMessage uses.
        /// </summary>
        void NotifyVendingMachineError(string message, Dictionary<string, string> data);

        void NotifyFinishStarted(string storageDeviceId);

        void NotifyFinishCompleted(string storageDeviceId);

        void NotifyRescanConfigurationFinished(string path, string storageDeviceId);

        void NotifyTakePressed(string locationId);

        void NotifyReturnPressed(string locationId);

        void NotifyCardData(string text);

        void NotifyCogesData(string text);

        void NotifyFingerprintData(string text);

        void NotifyFingerprintReadFailed();

        void NotifyFingerprintReadSuccess();

        void NotifyCogesRemoved();

        void NotifyScannedText(string text);

        void NotifySelectedLocations(string[] locationIds);

        void NotifySelectedModule(string moduleId);

        void NotifyUpdateAvailable();

        void NotifyUpdateNotAvailable();

        void NotifyUpdateStarted();

        void NotifyExternalAuthentication(string key, string password);

        void NotifyExternalAuthenticationFailed(string message);

        Task NotifySynchronizationFinishedAsync(string deviceId, DateTimeOffset syncDate, CancellationToken cancellationToken);

        Task NotifySynchronizationFailedAsync(string deviceId, CancellationToken cancellationToken);

        /// <summary>
        /// The async lock and unlock members scope the device by customer id.
        /// NotifyNotifyDeviceLocked below is a synchronous member with the same two arguments.
        /// </summary>
        Task NotifyDeviceLockedAsync(string deviceId, int customerId, CancellationToken cancellationToken);

        Task NotifyDeviceUnlockedAsync(string deviceId, int customerId, CancellationToken cancellationToken);

        void NotifyNotifyDeviceLocked(string deviceId, int customerId);

        void NotifyDeviceDeleted(string deviceId, int customerId);

        /// <summary>
        /// Unlike the other async members, the token parameter here is named cancellation, which
        /// matters to callers that pass it by name.
        /// </summary>
        Task NotifyDeviceStructureChangedAsync(string deviceId, CancellationToken cancellation);

        void NotifyDemoToLiveTransitionStarted(int customerId, string userName);

        void NotifyDoorOpened();

        void NotifyDoorClosed();

        void NotifyRoloOpened();

        void NotifyRoloClosed();

        void NotifyModuleShown(long transactionId);

        void NotifyCustomVendingMessage(string[] tokens, string messageType, string severity, Dictionary<string, string> data);

        void NotifyStockLocationStatusChanged(string locationId, string status);

        void NotifyItemLocationAssignmentQuantityChanged(string itemId, string locationId, string locationRule, int quantity);

        void NotifyUserInvalidated(string userName);

        /// <summary>
        /// The signature matches StockNotificationClient.NotifyEmailSendFailed.
        /// </summary>
        void NotifyEmailSendFailed(string userName, string itemId, string reason);
    }
}
