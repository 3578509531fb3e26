using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Integration.Accessories.Crosscutting
{
    /// <summary>
    /// The accessories integration's log (update agent, update service, listening service).
    /// </summary>
    public sealed class AccessoriesIntegrationEventSource : EventSource
    {
        private static readonly Lazy<AccessoriesIntegrationEventSource> Instance =
            new Lazy<AccessoriesIntegrationEventSource>(() => new AccessoriesIntegrationEventSource(), true);

        private AccessoriesIntegrationEventSource()
            : base("TorvaNia-Integration-Accessories")
        {
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        public static AccessoriesIntegrationEventSource Log => Instance.Value;

        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            WriteEvent(1, message);
        }

        [NonEvent]
        public void Failure(Exception exception)
        {
            Failure(exception?.ToString());
        }

        [NonEvent]
        public void ListeningInfrastructureIsNotReadyYet(TimeSpan wait)
        {
            ListeningInfrastructureIsNotReadyYet(wait.ToString());
        }

        [Event(100, Message = "The key listening window is not ready yet, waiting {0}", Level = EventLevel.Informational)]
        public void ListeningInfrastructureIsNotReadyYet(string wait)
        {
            WriteEvent(100, wait);
        }

        [Event(2, Message = "Info: {0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            WriteEvent(2, message);
        }

        [Event(3, Message = "StartExternalProcess: {0}", Level = EventLevel.Informational)]
        public void StartExternalProcess(string message)
        {
            WriteEvent(3, message);
        }

        [Event(4, Message = "FinishedExternalProcess: {0}", Level = EventLevel.Informational)]
        public void FinishedExternalProcess(string message)
        {
            WriteEvent(4, message);
        }

        [Event(5, Message = "ExternalProcessError: {0}", Level = EventLevel.Error)]
        public void ExternalProcessError(string message)
        {
            WriteEvent(5, message);
        }

        [Event(6, Message = "PeriodicUpdateCheckingStarted", Level = EventLevel.Informational)]
        public void PeriodicUpdateCheckingStarted()
        {
            WriteEvent(6);
        }

        [Event(7, Message = "PeriodicUpdateCheckingStopped", Level = EventLevel.Informational)]
        public void PeriodicUpdateCheckingStopped()
        {
            WriteEvent(7);
        }

        [Event(8, Message = "AutoUpdateCheckNotStarted: {0}", Level = EventLevel.Warning)]
        public void AutoUpdateCheckNotStarted(string checkForUpdatesExecutable)
        {
            WriteEvent(8, checkForUpdatesExecutable);
        }

        [Event(9, Message = "NewUpdateAvailableNotifiedFromTheUpdateAgent", Level = EventLevel.Informational)]
        public void NewUpdateAvailableNotifiedFromTheUpdateAgent()
        {
            WriteEvent(9);
        }

        [Event(10, Message = "NoNewUpdateAvailableNotifiedFromTheUpdateAgent", Level = EventLevel.Informational)]
        public void NoNewUpdateAvailableNotifiedFromTheUpdateAgent()
        {
            WriteEvent(10);
        }

        [Event(11, Message = "NewUpdateAvailableNotifiedToSignalRListeners", Level = EventLevel.Informational)]
        public void NewUpdateAvailableNotifiedToSignalRListeners()
        {
            WriteEvent(11);
        }

        [Event(12, Message = "UpdateNotAvailableNotifiedToSignalRListeners", Level = EventLevel.Informational)]
        public void UpdateNotAvailableNotifiedToSignalRListeners()
        {
            WriteEvent(12);
        }

        [Event(13, Message = "UpdateNotificationFailed", Level = EventLevel.Error)]
        public void UpdateNotificationFailed()
        {
            WriteEvent(13);
        }

        [Event(14, Message = "UpdateNotAvailableNotificationFailed", Level = EventLevel.Error)]
        public void UpdateNotAvailableNotificationFailed()
        {
            WriteEvent(14);
        }

        [Event(15, Message = "UpdateStarted", Level = EventLevel.Informational)]
        public void UpdateStarted()
        {
            WriteEvent(15);
        }

        [Event(16, Message = "UpdateNotDownloaded", Level = EventLevel.Informational)]
        public void UpdateNotDownloaded()
        {
            WriteEvent(16);
        }

        [Event(17, Message = "AutoUpdateCannotBePerformedUACMissing: {0}, {1}", Level = EventLevel.Warning)]
        public void AutoUpdateCannotBePerformedUACMissing(int expected, int actual)
        {
            WriteEvent(17, expected, actual);
        }

        [Event(18, Message = "AutoUpdateCannotBePerformedNotMemberOfAdministratorsGroup: {0}", Level = EventLevel.Warning)]
        public void AutoUpdateCannotBePerformedNotMemberOfAdministratorsGroup(string userName)
        {
            WriteEvent(18, userName);
        }

        [Event(19, Message = "AutoUpdateCheckIgnoredForCloudInstallations", Level = EventLevel.Informational)]
        public void AutoUpdateCheckIgnoredForCloudInstallations()
        {
            WriteEvent(19);
        }

        [Event(20, Message = "AutoUpdateIsNotConfiguredOrFailed", Level = EventLevel.Informational)]
        public void AutoUpdateIsNotConfiguredOrFailed()
        {
            WriteEvent(20);
        }

        [Event(21, Message = "AutoUpdateWillBeAvailableForCustomer: {0}, {1}", Level = EventLevel.Informational)]
        public void AutoUpdateWillBeAvailableForCustomer(int customerId, string autoUpdateFrom)
        {
            WriteEvent(21, customerId, autoUpdateFrom);
        }

        [Event(22, Message = "AutoUpdateRetriesExceeded: {0}", Level = EventLevel.Warning)]
        public void AutoUpdateRetriesExceeded(string lastTry)
        {
            WriteEvent(22, lastTry);
        }

        [Event(23, Message = "AutoUpdateCustomerTimeZoneCannotBeObtained", Level = EventLevel.Warning)]
        public void AutoUpdateCustomerTimeZoneCannotBeObtained()
        {
            WriteEvent(23);
        }

        [Event(24, Message = "AutoUpdateCheckPerformed: {0}, {1}, {2}, {3}", Level = EventLevel.Informational)]
        public void AutoUpdateCheckPerformed(string startTime, string timeZone, string windowCenter, string now)
        {
            WriteEvent(24, startTime, timeZone, windowCenter, now);
        }

        [Event(25, Message = "AutoUpdateAvailableWithinTimeRange", Level = EventLevel.Informational)]
        public void AutoUpdateAvailableWithinTimeRange()
        {
            WriteEvent(25);
        }

        [Event(26, Message = "AutoUpdateWaiting: {0}", Level = EventLevel.Informational)]
        public void AutoUpdateWaiting(string windowCenter)
        {
            WriteEvent(26, windowCenter);
        }

        [Event(27, Message = "AutoUpdateLastTryNotFound", Level = EventLevel.Informational)]
        public void AutoUpdateLastTryNotFound()
        {
            WriteEvent(27);
        }

        [Event(28, Message = "DownloadUpdateIsNotConfigured", Level = EventLevel.Informational)]
        public void DownloadUpdateIsNotConfigured()
        {
            WriteEvent(28);
        }

        [Event(29, Message = "DownloadUpdateAlreadyDone", Level = EventLevel.Informational)]
        public void DownloadUpdateAlreadyDone()
        {
            WriteEvent(29);
        }

        [Event(30, Message = "DownloadUpdateRunning", Level = EventLevel.Informational)]
        public void DownloadUpdateRunning()
        {
            WriteEvent(30);
        }

        [Event(31, Message = "DownloadUpdateIgnoredForCloudInstallations", Level = EventLevel.Informational)]
        public void DownloadUpdateIgnoredForCloudInstallations()
        {
            WriteEvent(31);
        }

        [Event(32, Message = "DownloadUpdateIgnoredForAdminiPortalOnPremInstallations", Level = EventLevel.Informational)]
        public void DownloadUpdateIgnoredForAdminiPortalOnPremInstallations()
        {
            WriteEvent(32);
        }

        [Event(33, Message = "DownloadUpdateRetriesExceeded: {0}", Level = EventLevel.Warning)]
        public void DownloadUpdateRetriesExceeded(string lastTry)
        {
            WriteEvent(33, lastTry);
        }

        [Event(34, Message = "DownloadUpdateAvailableWithinTimeRange", Level = EventLevel.Informational)]
        public void DownloadUpdateAvailableWithinTimeRange()
        {
            WriteEvent(34);
        }

        [Event(35, Message = "DownloadUpdateWaiting: {0}", Level = EventLevel.Informational)]
        public void DownloadUpdateWaiting(string firstTry)
        {
            WriteEvent(35, firstTry);
        }

        [Event(36, Message = "UserDoesNotHavePermissionToUpdateApplication: {0}, {1}", Level = EventLevel.Warning)]
        public void UserDoesNotHavePermissionToUpdateApplication(int customerId, string userName)
        {
            WriteEvent(36, customerId, userName);
        }

        [Event(37, Message = "SettingListingMode: {0}", Level = EventLevel.Informational)]
        public void SettingListingMode(string mode)
        {
            WriteEvent(37, mode);
        }

        [Event(38, Message = "DataReceivedToTheListeningServiceButNoConsumerIsInterested: {0}, {1}", Level = EventLevel.Informational)]
        public void DataReceivedToTheListeningServiceButNoConsumerIsInterested(string data, string keyType)
        {
            WriteEvent(38, data, keyType);
        }

        [Event(39, Message = "ReceivedDataCannotToTransformedToOneTimeLoginKeyNotFound: {0}, {1}, {2}", Level = EventLevel.Warning)]
        public void ReceivedDataCannotToTransformedToOneTimeLoginKeyNotFound(string data, string keyType, string reason)
        {
            WriteEvent(39, data, keyType, reason);
        }

        [Event(40, Message = "CogesAdapterKeyChange: {0}, {1}", Level = EventLevel.Informational)]
        public void CogesAdapterKeyChange(string change, string key)
        {
            WriteEvent(40, change, key);
        }
    }
}
