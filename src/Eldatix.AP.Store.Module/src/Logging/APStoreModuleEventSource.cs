/*
 * Emits the store module's diagnostic events: two generic message events at error and
 * informational level, and four tracking events for failed downloads, blob downloads, package
 * downloads and installation summaries. Callers go through the shared Log instance, and each
 * method hands its arguments to WriteEvent under the id named in its Event attribute.
 */
namespace Eldatix.AP.Store.Module.Logging
{
    using System;
    using System.Diagnostics.Tracing;

    [EventSource(Name = "Eldatix-CD-APStore")]
    internal sealed class APStoreModuleEventSource : EventSource
    {
        /// <summary>
        /// All logging in the shown code goes through this one shared instance, as in
        /// APStoreModuleEventSource.Log.Informational(...).
        /// </summary>
        public static APStoreModuleEventSource Log = new APStoreModuleEventSource();

        private const int Id_Error = 1;
        private const int Id_Informational = 2;
        
        /// <summary>
        /// Tracking events use ids from 1000 upward, apart from the generic ids 1 and 2.
        /// EventSource expects the id passed to WriteEvent to equal the id in the method's Event
        /// attribute, so the two must change together.
        /// </summary>
        private const int Id_ErrorTrackingDownload = 1000;
        private const int Id_TrackDownload = 1001;
        private const int Id_PackageDownload = 1002;
        private const int Id_Summary = 1003;

        [Event(Id_Error, Level = EventLevel.Error, Message = "{0}")]
        public void Error(string message)
        {
            WriteEvent(Id_Error, message);
        }

        [Event(Id_Informational, Level = EventLevel.Informational, Message = "{0}")]
        public void Informational(string message)
        {
            WriteEvent(Id_Informational, message);
        }        

        /// <summary>
        /// The rendered message is fixed text, so the file name and error text appear only in the
        /// payload. The level is Warning even though the event reports a failure.
        /// </summary>
        [Event(Id_ErrorTrackingDownload, Level = EventLevel.Warning, Message = "Error downloading package")]
        public void ErrorTrackingDownload(String filename, String message)
        {
            WriteEvent(Id_ErrorTrackingDownload, filename, message);
        }

        /// <summary>
        /// This and the two tracking events below are Verbose, so a listener enabled only at
        /// Informational or higher never receives them.
        /// </summary>
        [Event(Id_TrackDownload, Level = EventLevel.Verbose, Message = "Blob downloaded")]
        public void TrackDownload(string filename, string sessionId, string ipAddress, string user)
        {            
            WriteEvent(Id_TrackDownload, filename, sessionId, ipAddress, user);
        }

        [Event(Id_PackageDownload, Level = EventLevel.Verbose, Message = "Package downloaded")]
        public void TrackPackageDownload(string filename, string packageId, string packageVersion, string sessionId, string ipAddress, string user)
        {
            WriteEvent(Id_PackageDownload, filename, packageId, packageVersion, sessionId, ipAddress, user);
        }

        [Event(Id_Summary, Level = EventLevel.Verbose, Message = "Installation summary")]
        public void TrackSummary(string sessionId, string ipAddress, string user, string result, string applications)
        {
            WriteEvent(Id_Summary, sessionId, ipAddress, user, result, applications);
        }
    }
}
