using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    /// <summary>
    /// The methods the daily-use notification hub calls on its clients.
    /// </summary>
    public interface IDailyUseNotificationHub
    {
        void scannedText(string text);

        void selectedLocations(string[] locationIds);

        void selectedModule(string moduleId);

        void cardData(string data);

        void cogesData(string data);

        void fingerprintData(string data);

        void fingerprintReadFailed();

        void fingerprintReadSuccess();

        void cogesRemoved();

        void externalAuthentication(string userName, string password);

        void externalAuthenticationFailed(string message);

        void updateAvailable();

        void updateNotAvailable();

        void updateStarted();

        void dispenseStarted();

        void itemDispenseInProgress(string itemId, string locationId, string locationRule, int? count);

        void itemDispenseCompleted(string itemId, string locationId, string locationRule, int? count);

        void itemDispenseCancelled(string itemId, string locationId, string locationRule, int? count);

        void itemDispenseFailed(string itemId, string locationId, string locationRule, int? count);

        void itemDispenseFailedMissingPosition(string itemId, string locationId, string locationRule, int? count);

        void dispensingAreaOpened();

        void dispenseFinished(object dataContext);

        void locationUnlocked(string itemId, string locationId, string locationRule);

        void locationLocked(string itemId, string locationId, string locationRule);

        void locationClosed(string itemId, string locationId, string locationRule, object dataContext);

        void locationOpened(string itemId, string locationId, string locationRule);

        void locationCode(string itemId, string locationId, string locationRule, string code);

        void fetchInProgress(string itemId, string locationId);

        void finishStarted(string storageDeviceId);

        void finishCompleted(string storageDeviceId);

        void vendingMachineActionCanceled();

        void vendingMachineError(string message, Dictionary<string, string> data);

        void rescanConfigurationFinished(string message, string storageDeviceId);

        void takePressed(string locationId);

        void returnPressed(string locationId);

        void deviceStructureChanged(string deviceId);

        void synchronizationFinished(string deviceId, DateTimeOffset date);

        void synchronizationFailed(string deviceId);

        void deviceLocked(string deviceId);

        void notifyDeviceLocked(string deviceId);

        void deviceUnlocked(string deviceId);

        void deviceDeleted(string deviceId);

        void demoToLiveTransitionStarted(int customerId);

        void doorOpened();

        void doorClosed();

        void roloOpened();

        void roloClosed();

        void moduleShown(long transactionId);

        void customVendingMessage(string[] tokens, string messageType, string severity, Dictionary<string, string> data);

        void stockLocationStatusChanged(string locationId, string status);

        void itemLocationAssignmentQuantityChanged(string itemId, string locationId, string locationRule, int quantity);

        void userInvalidated(int customerId, string userName);

        void emailSendFailed(string data, string message);
    }
}
