/*
 * Defines one process-wide EventSource that the infrastructure layer uses to emit structured
 * diagnostic events about email, units of work, FTP and web-service uploads, change tracking, log
 * and package cleanup, licensing, and SQL and Cosmos DB retries. Callers reach it only through the
 * static Log property, which creates the instance lazily on first use. Construction also hands the
 * instance to a storage listener. Each [Event] method forwards its arguments to WriteEvent under a
 * fixed numeric ID. The [NonEvent] overloads first flatten collections or exceptions into strings
 * and then call the matching event method. Listeners filter what they receive by the level set on
 * each attribute.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// EventSource builds its manifest from the event method signatures. The ID in each attribute
    /// must equal the first argument passed to WriteEvent, and the parameters must be forwarded in
    /// declared order. Changing an ID, a parameter order or a type changes what listeners decode.
    /// </summary>
    public sealed class InfrastructureEventSource : EventSource
    {
        /// <summary>
        /// Lazy with the default thread-safe mode runs the private constructor at most once, even
        /// when several threads read Log at the same moment. The listener registration inside the
        /// constructor therefore also happens only once.
        /// </summary>
        static readonly Lazy<InfrastructureEventSource> _instance =
           new Lazy<InfrastructureEventSource>(() => new InfrastructureEventSource());
        public static InfrastructureEventSource Log { get { return _instance.Value; } }

        /// <summary>
        /// The name passed to the base constructor is the identity that listeners and tracing tools
        /// use to enable this source. Listeners that enable it by name stop receiving its events if
        /// the name changes.
        /// </summary>
        InfrastructureEventSource() : base("TorvaNia-Infrastructure-Events")
        {
            // Registration runs inside the constructor, before Lazy publishes the instance, so the
            // listener is attached before any event method can be called through Log.
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        /// <summary>
        /// The body is empty, so disposing this source does not run EventSource's own Dispose(bool)
        /// logic.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// [NonEvent] keeps this overload out of the event manifest. That lets it share the name
        /// SendingEmail with event 1 and accept collections, which EventSource cannot write as
        /// payload.
        /// </summary>
        [NonEvent]
        public void SendingEmail(int customerId, string source, string subject, ICollection<string> recipients, ICollection<EmailAttachment> attachments)
        {
            // Null collections are replaced by empty arrays, so a null list logs an empty string
            // instead of throwing. Attachments are reduced to their FileName values. Example:
            // recipients {"r1", "r2"} and one attachment named report.pdf produce "r1, r2" and
            // "report.pdf".
            SendingEmail(customerId, source, subject, string.Join(", ", recipients ?? new string[0]), string.Join(", ", attachments?.Select(x => x.FileName) ?? new string[0]));
        }

        /// <summary>
        /// Placeholders {0} to {4} index the parameters in declared order. Informational events
        /// reach listeners enabled at the Informational or Verbose level.
        /// </summary>
        [Event(1, Message = "{0}/{1} email '{2}' sent to '{3}' ({4}).", Level = EventLevel.Informational)]
        public void SendingEmail(int customerId, string source, string subject, string recipients, string attachments)
        {
            // An int followed by strings has no typed WriteEvent overload, so these arguments bind
            // to the params object[] overload, which boxes the customer ID.
            WriteEvent(1, customerId, source, subject, recipients, attachments);
        }

        /// <summary>
        /// This is a Verbose event, so the fallback to local settings is only visible to listeners
        /// that enable Verbose.
        /// </summary>
        [Event(2, Message = "{0}:Getting of email settings from '{1}' failed with '{2}'. Fallbacking to to localy stored settings.", Level = EventLevel.Verbose)]
        public void GettingOfRemoveEmailSettingsFailed(int customerId, string url, string message)
        {
            WriteEvent(2, customerId, url, message);
        }

        [Event(3, Message = "{0}:Folder '{1}' does not exist, cannot get logs.", Level = EventLevel.Warning)]
        public void CannotGetLogsFromNonExistingFolder(int customerId, string folder)
        {
            WriteEvent(3, customerId, folder);
        }

        /// <summary>
        /// Events 4 and 5 carry the same name argument, which lets a reader pair the start and the
        /// completion of a single-save unit of work. Event 37 records the clearing of such a unit.
        /// </summary>
        [Event(4, Message = "{0}:Single save unit of work '{1}' started.", Level = EventLevel.Verbose)]
        public void SingleSaveUnitOfWorkStarted(int customerId, string name)
        {
            WriteEvent(4, customerId, name);
        }

        [Event(5, Message = "{0}:Single save unit of work '{1}' completed.", Level = EventLevel.Verbose)]
        public void SingleSaveUnitOfWorkCompleted(int customerId, string name)
        {
            WriteEvent(5, customerId, name);
        }

        /// <summary>
        /// These are the read-only counterparts of events 4 and 5, using IDs 6 and 7 with the same
        /// payload shape.
        /// </summary>
        [Event(6, Message = "{0}:Read only unit of work '{1}' started.", Level = EventLevel.Verbose)]
        public void ReadOnlyUnitOfWorkStarted(int customerId, string name)
        {
            WriteEvent(6, customerId, name);
        }

        [Event(7, Message = "{0}:Read only unit of work '{1}' completed.", Level = EventLevel.Verbose)]
        public void ReadOnlyUnitOfWorkCompleted(int customerId, string name)
        {
            WriteEvent(7, customerId, name);
        }

        /// <summary>
        /// status is free text that is inserted after the dash in the message.
        /// </summary>
        [Event(8, Message = "{0}:Creating CosmosDb stored procedure - {1}.", Level = EventLevel.Verbose)]
        public void CreatingCosmosDbStoredProcedure(int customerId, string status)
        {
            WriteEvent(8, customerId, status);
        }

        /// <summary>
        /// recipients is a single preformatted string here, unlike the collection accepted by the
        /// SendingEmail overload.
        /// </summary>
        [Event(9, Message = "{0}/{1} cannot sent email to '{2}' because of insufficient settings (subject: '{3}').", Level = EventLevel.Warning)]
        public void CannotSentEmail(int customerId, string source, string recipients, string subject)
        {
            WriteEvent(9, customerId, source, recipients, subject);
        }

        [Event(10, Message = "{0}/{1} cannot sent email to '{2}' because it is not allowed recipient.", Level = EventLevel.Warning)]
        public void NotAllowedEmail(int customerId, string source, string recipient)
        {
            WriteEvent(10, customerId, source, recipient);
        }

        /// <summary>
        /// Unlike its neighbours, this event has no customer ID. The first placeholder is the
        /// source, and name fills the trailing "not allowed {2}".
        /// </summary>
        [Event(11, Message = "{0} cannot sent data to '{1}' because it is not allowed {2}.", Level = EventLevel.Warning)]
        public void NotAllowedUrl(string source, string ftpUrl, string name)
        {
            WriteEvent(11, source, ftpUrl, name);
        }

        /// <summary>
        /// Logs ex.ToString(), which includes the stack trace and any inner exceptions, because an
        /// Exception object cannot be written as an EventSource payload.
        /// </summary>
        [NonEvent]
        public void ObsoleteLogFilesCleanerFailure(Exception ex)
        {
            ObsoleteLogFilesCleanerFailure(ex.ToString());
        }

        [Event(12, Message = "Obsolete log files cleaner failed with exception: {0}", Level = EventLevel.Warning)]
        public void ObsoleteLogFilesCleanerFailure(string exception)
        {
            WriteEvent(12, exception);
        }

        /// <summary>
        /// Successful removals are Verbose, while failures (events 14 and 17) are Informational, so
        /// failures stay visible to a listener enabled only at Informational.
        /// </summary>
        [Event(13, Message = "Removed obsolete log file: {0}", Level = EventLevel.Verbose)]
        public void RemovedObsoleteLogFile(string fileName)
        {
            WriteEvent(13, fileName);
        }

        [Event(14, Message = "Unable to remove obsolete log file: {0}", Level = EventLevel.Informational)]
        public void UnableToRemoveObsoleteLogFile(string fileName)
        {
            WriteEvent(14, fileName);
        }

        [Event(15, Message = "Logging directory {0} does not exist.", Level = EventLevel.Informational)]
        public void LoggingDirectoryDoesNotExist(string directoryName)
        {
            WriteEvent(15, directoryName);
        }

        [Event(16, Message = "Removed obsolete log directory: {0}", Level = EventLevel.Verbose)]
        public void RemovedObsoleteLogDirectory(string directoryName)
        {
            WriteEvent(16, directoryName);
        }

        [Event(17, Message = "Unable to remove obsolete log directory: {0}", Level = EventLevel.Informational)]
        public void UnableToRemoveObsoleteLogDirectory(string directoryName)
        {
            WriteEvent(17, directoryName);
        }

        /// <summary>
        /// IDs jump from 17 to 20 here. Event IDs only need to be unique within the source, not
        /// contiguous.
        /// </summary>
        [Event(20, Message = "{0}:Error when sending email from '{1}' to '{2}': {3}", Level = EventLevel.Warning)]
        public void ErrorSendingEmail(int customerId, string sender, string recipient, string message)
        {
            WriteEvent(20, customerId, sender, recipient, message);
        }

        /// <summary>
        /// The template prints fileName ({3}) before url ({2}). Placeholder numbers follow
        /// parameter positions, not the order in which the values appear in the text.
        /// </summary>
        [Event(21, Message = "{0}: {1} - upload of file '{3}' (bytes: {4}) to url '{2}' completed.", Level = EventLevel.Informational)]
        public void SendingFileToFtp(int customerId, string source, string url, string fileName, int bytes)
        {
            WriteEvent(21, customerId, source, url, fileName, bytes);
        }

        [Event(22, Message = "{0}: {1} - upload of file '{3}' to url '{2}' completed.", Level = EventLevel.Informational)]
        public void SendingByWebService(int customerId, string source, string url, string fileName)
        {
            WriteEvent(22, customerId, source, url, fileName);
        }

        /// <summary>
        /// Shares the upload template of event 22 and adds the failure message as {4}.
        /// </summary>
        [Event(23, Message = "{0}: {1} - upload of file '{3}' to url '{2}' failed with message: '{4}'", Level = EventLevel.Warning)]
        public void SendingByWebServiceFailed(int customerId, string source, string url, string fileName, string message)
        {
            WriteEvent(23, customerId, source, url, fileName, message);
        }

        /// <summary>
        /// Despite FTP in the name, this event uses the same url and file template as events 22 and
        /// 23, with the text "timeouted".
        /// </summary>
        [Event(24, Message = "{0}: {1} - upload of file '{3}' to url '{2}' timeouted.", Level = EventLevel.Warning)]
        public void SendingByFtpTimeouted(int customerId, string source, string url, string fileName)
        {
            WriteEvent(24, customerId, source, url, fileName);
        }

        [Event(25, Message = "{0}: Error when bulk delete cosmos collection '{1}': {2}.", Level = EventLevel.Warning)]
        public void ErrorWhenBulkDelete(int customerId, string collection, string error)
        {
            WriteEvent(25, customerId, collection, error);
        }

        /// <summary>
        /// Events 26 and 28 report a write that is retried by re-enqueueing the entry. Event 59
        /// reports an entry that is dropped after failedAttempts tries.
        /// </summary>
        [Event(26, Message = "[{0}] Writing change tracking entry '{1}' failed with exception: {2}, reenqueueing...", Level = EventLevel.Warning)]
        public void ChangeTrackingEntrySavingFailed(string module, string entry, string exception)
        {
            WriteEvent(26, module, entry, exception);
        }

        /// <summary>
        /// total (long) and queued (int) are written as numeric payload fields rather than text, so
        /// listeners can aggregate them directly.
        /// </summary>
        [Event(27, Message = "[{0}] ChangeTrackingEntry saving status: Total = {1}, Queued = {2}", Level = EventLevel.Verbose)]
        public void ChangeTrackingEntrySavingStatus(string module, long total, int queued)
        {
            WriteEvent(27, module, total, queued);
        }

        [Event(28, Message = "[{0}] Writing change tracking entry '{1}' timeouted with message '{2}', reenqueueing...", Level = EventLevel.Warning)]
        public void ChangeTrackingEntrySavingTimeouted(string module, string entry, string message)
        {
            WriteEvent(28, module, entry, message);
        }

        /// <summary>
        /// Transient SQL errors are logged at Informational and non-transient ones (event 30) at
        /// Warning. A listener enabled only at Warning sees just the thrown ones.
        /// </summary>
        [Event(29, Message = "{0}/{1} Retrying transient SQL error {2}", Level = EventLevel.Informational)]
        public void RetryingTransientSQLError(int customerId, string userName,string message)
        {
            WriteEvent(29, customerId, userName, message);
        }

        [Event(30, Message = "{0}/{1} Throwing non-transient SQL error {2}", Level = EventLevel.Warning)]
        public void ThrowingNonTransientSqlError(int customerId, string userName, string message)
        {
            WriteEvent(30, customerId, userName, message);
        }

        [Event(31, Message = "{0}/{1} Testing FTP connection to '{2}' with result - {3}.", Level = EventLevel.Informational)]
        public void TestingFtpConnection(int customerId, string userName,string url, string result)
        {
            WriteEvent(31, customerId, userName, url, result);
        }

        [Event(32, Message = "{0}/{1} Error when using ftp (url '{2}'): {3}", Level = EventLevel.Warning)]
        public void UsingFtpError(int customerId, string userName, string url, string message)
        {
            WriteEvent(32, customerId, userName, url, message);
        }

        /// <summary>
        /// A free-form FTP trace with only the customer and user as prefix. The Verbose level keeps
        /// it away from listeners enabled at Informational.
        /// </summary>
        [Event(33, Message = "{0}/{1} {2}", Level = EventLevel.Verbose)]
        public void FtpLog(int customerId, string userName, string message)
        {
            WriteEvent(33, customerId, userName, message);
        }

        [Event(34, Message = "{0}/{1} Retrying transient Cosmos DB error '{2}'", Level = EventLevel.Warning)]
        public void RetryingTransientCosmosDBError(int customerId, string userName, string message)
        {
            WriteEvent(34, customerId, userName, message);
        }

        /// <summary>
        /// Networking.GetMacAddress writes this event on each of its failure paths, passing either
        /// a descriptive text or ex.ToString().
        /// </summary>
        [Event(35, Message = "Getting of MAC address failed: {0}", Level = EventLevel.Warning)]
        public void GettingOfMACAddressFailed(string exception)
        {
            WriteEvent(35, exception);
        }

        /// <summary>
        /// Networking writes this event only when a non-empty address was read and is about to be
        /// stored in its cache.
        /// </summary>
        [Event(36, Message = "MAC address '{0}' successfully obtained and cached.", Level = EventLevel.Informational)]
        public void MACAddressSuccesfullyLoaded(string address)
        {
            WriteEvent(36, address);
        }

        [Event(37, Message = "{0}:Single save unit of work '{1}' cleared.", Level = EventLevel.Verbose)]
        public void SingleSaveUnitOfWorkCleared(int customerId, string name)
        {
            WriteEvent(37, customerId, name);
        }

        /// <summary>
        /// Follows the same pattern as ObsoleteLogFilesCleanerFailure: the exception is turned into
        /// text and written as event 38.
        /// </summary>
        [NonEvent]
        public void ObsoletePackagesCleanerFailure(Exception ex)
        {
            ObsoletePackagesCleanerFailure(ex.ToString());
        }

        [Event(38, Message = "Obsolete packages cleaner failed with exception: {0}", Level = EventLevel.Warning)]
        public void ObsoletePackagesCleanerFailure(string exception)
        {
            WriteEvent(38, exception);
        }

        [Event(39, Message = "Removed obsolete package: {0}", Level = EventLevel.Verbose)]
        public void RemovedObsoletePackage(string fileName)
        {
            WriteEvent(39, fileName);
        }

        [Event(40, Message = "Unable to remove obsolete package: {0}", Level = EventLevel.Informational)]
        public void UnableToRemoveObsoletePackage(string fileName)
        {
            WriteEvent(40, fileName);
        }

        [Event(41, Message = "Package directory {0} does not exist.", Level = EventLevel.Informational)]
        public void PackageDirectoryDoesNotExist(string directoryName)
        {
            WriteEvent(41, directoryName);
        }

        [Event(42, Message = "Change tracking for '{0}' disabled as there is missing tracking configuration.", Level = EventLevel.Informational)]
        public void ChangeTrackingDisabled(string moduleName)
        {
            WriteEvent(42, moduleName);
        }

        [Event(43, Message = "Change tracking for '{0}' started.", Level = EventLevel.Informational)]
        public void ChangeTrackingStarted(string moduleName)
        {
            WriteEvent(43, moduleName);
        }

        /// <summary>
        /// A generic channel in which the whole text is the message, so the caller decides its
        /// format.
        /// </summary>
        [Event(44, Message = "{0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            WriteEvent(44, message);
        }

        /// <summary>
        /// Events 45 to 51 share the "License file loader:" prefix in their templates, so they can
        /// be grouped by text.
        /// </summary>
        [Event(45, Message = "License file loader: obtaining of the HW key failed: {0}", Level = EventLevel.Warning)]
        public void ObtainingHardwareKeyFailed(string exception)
        {
            WriteEvent(45, exception);
        }

        [Event(46, Message = "License file loader: path '{0}' not found, fallbacking to license alternative locations.", Level = EventLevel.Informational)]
        public void PathNotFound(string path)
        {
            WriteEvent(46, path);
        }

        [Event(47, Message = "License file loader: license file not found on expected location: '{0}'.", Level = EventLevel.Warning)]
        public void LicenseFileNotFound(string path)
        {
            WriteEvent(47, path);
        }

        [Event(48, Message = "License file loader: loading of the license file failed: {0}.", Level = EventLevel.Warning)]
        public void LoadingLicenseFileFailed(string exception)
        {
            WriteEvent(48, exception);
        }

        [Event(49, Message = "License file loader: wrong key in the license file: {0} vs {1}.", Level = EventLevel.Warning)]
        public void InvalidHWKeyInLicenseFile(string expected, string actual)
        {
            WriteEvent(49, expected, actual);
        }

        [Event(50, Message = "License file loader: time shift detected ({0} vs {1}), disabling license", Level = EventLevel.Warning)]
        public void TimeShiftDetected(string expected, string actual)
        {
            WriteEvent(50, expected, actual);
        }

        /// <summary>
        /// path is recorded in the payload only, because the template text does not reference {0}.
        /// </summary>
        [Event(51, Message = "License file loader: CD logs folder not found, skipping time shift check.", Level = EventLevel.Informational)]
        public void CDLogsFolderNotFound(string path)
        {
            WriteEvent(51, path);
        }

        [Event(52, Message = "Accessing log file '{0}' failed with error: {1}.", Level = EventLevel.Warning)]
        public void AccessingLogFileFailed(string path, string exception)
        {
            WriteEvent(52, path, exception);
        }

        [Event(53, Message = "Checking log files failed with error: {0}.", Level = EventLevel.Warning)]
        public void CheckingLogFilesFailed(string exception)
        {
            WriteEvent(53, exception);
        }

        [Event(54, Message = "Latest log file: {0}, last modified: {1}, current time: {2}.", Level = EventLevel.Informational)]
        public void LatestLogFileFound(string path, string lastWriteTime, string currentDateTime)
        {
            WriteEvent(54, path, lastWriteTime, currentDateTime);
        }

        [Event(55, Message = "License validation failed: {0}.", Level = EventLevel.Warning)]
        public void LicenseValidationError(string reason)
        {
            WriteEvent(55, reason);
        }

        /// <summary>
        /// Has no payload: WriteEvent(56) sends only the event ID.
        /// </summary>
        [Event(56, Message = "License disabled because of detected computer time manipulation.", Level = EventLevel.Warning)]
        public void LicenseDisabledBecauseOfDetectedComputerTimeManipulation()
        {
            WriteEvent(56);
        }

        [Event(57, Message = "Log folder not found on path '{0}'. Check for computer time manipulation disabled.", Level = EventLevel.Informational)]
        public void LogFolderNotFound(string path)
        {
            WriteEvent(57, path);
        }

        [Event(58, Message = "{0}/{1} Connection to FTP did not entered EPSV mode, forcing PASV mode.", Level = EventLevel.Warning)]
        public void FtpForcePasvMode(int customerId, string userName)
        {
            WriteEvent(58, customerId, userName);
        }

        /// <summary>
        /// This is the only event at the Error level in this class.
        /// </summary>
        [Event(59, Message = "[{0}] Change tracking entry '{1}' dropped after {2} failed attempts. Exception: {3}", Level = EventLevel.Error)]
        public void ChangeTrackingEntryDropped(string module, string entry, int failedAttempts, string exception)
        {
            WriteEvent(59, module, entry, failedAttempts, exception);
        }

        /// <summary>
        /// Events 61 and 60 work as a pair. Event 61 is written for each CreatedOn correction
        /// attempt with its attempt number. Event 60 states that the lag remained after the given
        /// number of attempts and that the event stays stored.
        /// </summary>
        [Event(60, Message = "{0}: Event '{1}' ({2}) CreatedOn still lags commit after {3} correction attempt(s); event remains stored.", Level = EventLevel.Warning)]
        public void EventCreatedOnLagPersisted(int customerId, string id, string eventType, int attempts)
        {
            WriteEvent(60, customerId, id, eventType, attempts);
        }

        [Event(61, Message = "{0}: Event '{1}' ({2}) CreatedOn lags with real store time, patching CreatedOn (attempt {3})", Level = EventLevel.Informational)]
        public void EventCreatedOnLag(int customerId, string id, string eventType, int attempts)
        {
            WriteEvent(61, customerId, id, eventType, attempts);
        }
    }
}
