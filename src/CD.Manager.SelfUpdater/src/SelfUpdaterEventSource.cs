/*
 * Publishes the self-updater's progress as ETW events under the name Eldatix-CD-SelfUpdater, one
 * event method per update step. SelfUpdater writes through the static Logger instance, and each
 * method forwards its text or flag to WriteEvent with the ID declared in its Event attribute.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Manager.SelfUpdater
{
    [EventSource(Name = SelfUpdaterEventSource.EventSourceName)]
    internal class SelfUpdaterEventSource : EventSource
    {
        /// <summary>
        /// One shared instance for the process; every call site uses this field instead of creating
        /// its own source with the same name.
        /// </summary>
        public static SelfUpdaterEventSource Logger = new SelfUpdaterEventSource();

        public const string EventSourceName = "Eldatix-CD-SelfUpdater";

        /// <summary>
        /// Each ID must be unique and must match both the Event attribute and the WriteEvent call
        /// of the same method, otherwise EventSource reports an error for that event.
        /// </summary>
        private const int ID_SearchingForUpdate = 1;
        private const int ID_NoUpdateAvailable = 2;
        private const int ID_UpdateAvailable = 3;
        private const int ID_LogUpdateFolder = 4;
        private const int ID_DownloadingPackage = 5;
        private const int ID_MovingDirectory = 6;
        private const int ID_Installing = 7;
        private const int ID_Restarting = 8;
        private const int ID_RollingBack = 9;
        private const int ID_RollbackFailed = 10;
        private const int ID_Finished = 11;

        [Event(ID_SearchingForUpdate, Message = "Searching for update", Level = EventLevel.Informational)]
        public void SearchingForUpdate(string message)
        {
            WriteEvent(ID_SearchingForUpdate, message);
        }

        [Event(ID_NoUpdateAvailable, Message = "No update available", Level = EventLevel.Informational)]
        public void NoUpdateAvailable()
        {
            WriteEvent(ID_NoUpdateAvailable);
        }

        [Event(ID_UpdateAvailable, Message = "Update available", Level = EventLevel.Informational)]
        public void UpdateAvailable(string newVersion)
        {
            WriteEvent(ID_UpdateAvailable, newVersion);
        }

        [Event(ID_LogUpdateFolder, Message = "Initializing folder", Level = EventLevel.Informational)]
        public void LogUpdateFolder(string message)
        {
            WriteEvent(ID_LogUpdateFolder, message);
        }

        [Event(ID_DownloadingPackage, Message = "Downloading package", Level = EventLevel.Informational)]
        public void DownloadingPackage(string message)
        {
            WriteEvent(ID_DownloadingPackage, message);
        }

        [Event(ID_MovingDirectory, Message = "Moving directory", Level = EventLevel.Informational)]
        public void MovingDirectory(string message)
        {
            WriteEvent(ID_MovingDirectory, message);
        }

        [Event(ID_Installing, Message = "Installing new version", Level = EventLevel.Informational)]
        public void Installing(string message)
        {
            WriteEvent(ID_Installing, message);
        }

        [Event(ID_Restarting, Message = "Restarting CD.Manager", Level = EventLevel.Informational)]
        public void Restarting(string message)
        {
            WriteEvent(ID_Restarting, message);
        }

        /// <summary>
        /// Logged at Error level like RollingBack, so listeners filtering at Error still see failed
        /// updates.
        /// </summary>
        [Event(ID_RollbackFailed, Message = "Rollback failed", Level = EventLevel.Error)]
        public void RollbackFailed(string error)
        {
            WriteEvent(ID_RollbackFailed, error);
        }

        [Event(ID_RollingBack, Message = "An error occured -> rolling back", Level = EventLevel.Error)]
        public void RollingBack(string error)
        {
            WriteEvent(ID_RollingBack, error);
        }

        [Event(ID_Finished, Message = "Update of CD.Manager finished", Level = EventLevel.Informational)]
        public void Finished(bool success)
        {
            // True marks a completed update and false one that ended in rollback; when no update
            // is found, Finished is not written.
            WriteEvent(ID_Finished, success);
        }
    }
}
