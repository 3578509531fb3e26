/*
 * Defines the Manager's structured log events in one EventSource: startup and exit, installer
 * steps, file and process operations, HTTP address reservation, prerequisites, databases,
 * setup-state and update failures, and the installation planner's package and resource lists.
 * Callers go through the shared Log instance. Each method passes its arguments unchanged to
 * WriteEvent under the ID named in its own attribute, which is either a private constant or a
 * literal. The runtime builds each event's schema from those attributes and signatures. The class
 * shares no state between events and enforces no call order; start and finish pairs are matched
 * only by the callers that write them.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Manager.Logging
{
    /// <summary>
    /// Every public instance method of an EventSource subclass is treated as an event, so a helper
    /// method added here must be marked [NonEvent]. Each event method's parameter names, order and
    /// types define its payload schema. The arguments handed to WriteEvent must follow that same
    /// order and those same types.
    /// </summary>
    [EventSource(Name = ManagerEventSource.EventSourceName)]
    public class ManagerEventSource : EventSource
    {
        /// <summary>
        /// The provider GUID is derived from this name, and listeners subscribe by the name or that
        /// GUID, including out-of-process Semantic Logging hosts. Renaming it detaches every
        /// configured listener without an error on either side.
        /// </summary>
        public const string EventSourceName = "Eldatix-CD-Manager";
        /// <summary>
        /// Callers log through this shared instance. A second instance with the same name would
        /// register another provider under the same GUID.
        /// </summary>
        public static ManagerEventSource Log = new ManagerEventSource();

        /// <summary>
        /// Log consumers filter on event IDs, so existing numbers must not change. IDs must be
        /// unique across the class, and that includes the literal IDs written straight into the
        /// attributes below (1001, 1004, 1026, 2013 and others). A duplicate makes manifest
        /// generation fail, and the source then drops its events. The blocks group events by area:
        /// </summary>
        private const int ID_Starting = 1;
        /// <summary>
        /// Startup events use IDs 1 through 5, and all of them are Informational or Error. They
        /// therefore appear in logs captured above Verbose, unlike most of the installer detail
        /// further down.
        /// </summary>
        private const int ID_Started = 2;
        private const int ID_StartupError = 3;
        private const int ID_UpdatesAvailable = 4;
        private const int ID_SetInstallationSource = 5;
        /// <summary>
        /// Exit uses 503, outside the 1–5 startup block. A filter that selects startup events by
        /// that numeric range does not include it.
        /// </summary>
        private const int ID_Exit = 503;
        /// <summary>
        /// From here the 1000 block holds installer events, but only some of its IDs are constants.
        /// 1001, 1002, 1004, 1005, 1008, 1009, 1014–1016, 1021, 1023, 1026, 1028–1033, 1037, 1038
        /// and 1044–1047 appear only as literals in attributes, so a gap in this list is not a free
        /// ID.
        /// </summary>
        private const int ID_InstallationError = 1003;
        private const int ID_PrerequisiteInstallationStart = 1006;
        private const int ID_PrerequisiteInstallationFinished = 1007;
        private const int ID_KillProcess = 1012;
        private const int ID_ProcessStopFinished = 1013;
        /// <summary>
        /// This constant's name differs from the event it tags. EventSource names each event after
        /// its method, InstallationPackagesStart, and that is the name consumers see. Renaming this
        /// constant changes nothing in the log, but renaming the method changes the event name.
        /// </summary>
        private const int ID_InstallingNugetPages = 1017;
        private const int ID_InstallingApplicationNugetPages = 1018;        
        private const int ID_InstallationPackageInstallStart = 1019;
        private const int ID_ConfigurationPrintSetting = 1022;
        private const int ID_InstallationBackup = 1024;
        private const int ID_CreatedBackupDirectory = 1025;
        private const int ID_InstallationRollingBack = 1027;
        /// <summary>
        /// ReserveHttp and ReserveHttpFailed take a base URL, while the Single variants take one
        /// URL each. 1043 is the Warning-level counterpart of the Error-level 1042 and adds an int
        /// code field.
        /// </summary>
        private const int ID_ReserveHttp = 1039;
        private const int ID_ReserveHttpFailed = 1040;
        private const int ID_ReserveSingleHttp = 1041;
        private const int ID_ReserveSingleHttpFailed = 1042;
        private const int ID_ReserveSingleHttpFailedWarning = 1043;

        /// <summary>
        /// Repair events mirror the install trio 1006, 1007 and 1008 with the same prerequisite,
        /// result and exception fields, moved up to 1050–1052. Of the install trio, 1008 exists
        /// only as a literal.
        /// </summary>
        private const int ID_PrerequisiteRepairStart = 1050;
        private const int ID_PrerequisiteRepairFinished = 1051;
        private const int ID_PrerequisiteRepairFailed = 1052;

        /// <summary>
        /// The 2000 block mixes these constants with the literal IDs 2013, 2015, 2016, 2020,
        /// 2028–2034 and 2040. Prerequisite uninstall, detection and validation events, plus the
        /// file, process and state events, share this block.
        /// </summary>
        private const int ID_NotInstalledSkippingBackup = 2012;
        private const int ID_KillingProcessFailed = 2014;
        private const int ID_UninstallationPrerequisitiesStart = 2027;
        private const int ID_NoProcessFound = 2041;
        private const int ID_KillingChildProcessFailed = 2042;
        /// <summary>
        /// 2043 through 2056 are contiguous. CopyFile, DeleteFile, MoveFile, DeleteDirectory,
        /// CreateFile, their failure events and ProcessStarted all take a leading place field
        /// before the path or name. CopyDirectory, ExecutingSqlScript and the state and resource
        /// events do not take it.
        /// </summary>
        private const int ID_CopyDirectory = 2043;
        private const int ID_ExecutingSqlScript = 2044;
        private const int ID_CopyFile = 2045;
        private const int ID_DeleteFile = 2046;
        private const int ID_ProcessStarted = 2047;
        private const int ID_ApplicationStateSaved = 2048;
        private const int ID_ResourceAdded = 2049;
        private const int ID_ResourceRemoved = 2050;
        private const int ID_DeleteDirectory = 2051;
        private const int ID_DeleteDirectoryFailed = 2052;
        private const int ID_DeleteFileFailed = 2053;
        private const int ID_CreateFile = 2054;
        private const int ID_MoveFile = 2055;
        private const int ID_MoveFileFailed = 2056;

        /// <summary>
        /// 3000 and 6000–6002 stand apart from the other blocks. 6000 is Informational, while 3000,
        /// 6001 and 6002 are Warning.
        /// </summary>
        private const int ID_CreateInstallUiFailed = 3000;
        private const int ID_RemoveInstalledPackageContent = 6000;
        private const int ID_FolderMarkedForDeletingNotFound = 6001;
        private const int ID_RegisterAppToBeLaunchedAfterWindowsRestart = 6002;
        /// <summary>
        /// The database constants are declared as 7508, 7506, 7507. Only the values identify
        /// events, so declaration order does not matter. The rest of that range, 7501–7505, are
        /// literals in the attributes and sit just above the planner's 7000–7017.
        /// </summary>
        private const int ID_RollbackDatabase = 7508;
        private const int ID_DatabaseDoesnExist = 7506;
        private const int ID_DatabaseWarning = 7507;

        /// <summary>
        /// Performance has its own ID and is Informational, so timing records appear without
        /// enabling Verbose.
        /// </summary>
        private const int ID_Performance = 8000;

        /// <summary>
        /// 8010–8012 cover setup-state and app download problems, and 8020 covers the Manager's own
        /// update. Their levels run from the default Informational (8011) through Warning (8010) to
        /// Error (8012, 8020).
        /// </summary>
        private const int ID_SetupStateFileNotFound = 8010;
        private const int ID_SetupStateFileSourceLocationEmpty = 8011;
        private const int ID_DownloadingLatestAppsFailed = 8012;
        private const int ID_ManagerUpdateFailed = 8020;

        private const int ID_Exception = 9000;

        /// <summary>
        /// Planner package lists use 7000–7007, one event per list. 7008 records the SQL Server
        /// filtering decision.
        /// </summary>
        private const int ID_RequestedPackages = 7000;
        private const int ID_InstalledPackages = 7001;
        private const int ID_PackagesToInstall = 7002;
        private const int ID_PackagesToUninstall = 7003;
        private const int ID_PackagesToUpgrade = 7004;
        private const int ID_PackagesToDowngrade = 7005;
        private const int ID_PackagesWithoutChange = 7006;
        private const int ID_PackagesErrors = 7007;
        private const int ID_SqlServerFilteredOut = 7008;

        /// <summary>
        /// Resource lists repeat the package pattern, each ID offset by ten: 7010 pairs with 7000
        /// for requested items, and 7017 with 7007 for errors. Neither block uses 7009.
        /// </summary>
        private const int ID_RequestedResources = 7010;
        private const int ID_InstalledResources = 7011;
        private const int ID_ResourcesToInstall = 7012;
        private const int ID_ResourcesToUninstall = 7013;
        private const int ID_ResourcesToUpgrade = 7014;
        private const int ID_ResourcesToDowngrade = 7015;
        private const int ID_ResourcesWithoutChange = 7016;
        private const int ID_ResourcesErrors = 7017;

        /// <summary>
        /// The ID passed to WriteEvent must be the one in the method's own attribute. Message
        /// strings in this class have no {0}-style placeholders, so parameter values appear only in
        /// the event payload, never in the formatted message text.
        /// </summary>
        [Event(ID_Starting, Level = EventLevel.Informational, Message = "Application starting")]
        public void Starting(string message)
        {
            // No event in this class sets Keywords, so listeners can narrow this source only by
            // level or by event ID, starting with this one.
            WriteEvent(ID_Starting, message);
        }

        [Event(ID_Started, Level = EventLevel.Informational, Message = "Application started")]
        public void Started()
        {
            // Started has no payload fields, so WriteEvent gets the ID alone. Its timestamp,
            // compared with Starting's, is all it records.
            WriteEvent(ID_Started);
        }

        /// <summary>
        /// Verbose events reach only listeners enabled at Verbose level. That means this event, and
        /// the file, process, backup and planner events below, are absent from logs captured at
        /// Informational or higher.
        /// </summary>
        [Event(ID_ExecutingSqlScript, Level = EventLevel.Verbose)]
        public void ExecutingSqlScript(string scriptName)
        {
            // No Message is set here, so a consumer sees only the event name and the scriptName
            // field. The same holds for every event below whose attribute lacks a Message.
            WriteEvent(ID_ExecutingSqlScript, scriptName);
        }

        [Event(ID_StartupError, Level = EventLevel.Error, Message = "Application startup error")]
        public void StartupError(string error)
        {
            // At Error level, this event is kept even by listeners enabled only for errors.
            WriteEvent(ID_StartupError, error);
        }

        /// <summary>
        /// The payload has four fields in this order: available, elevationRequired, version,
        /// autoUpdateFrom. The first two are boolean fields.
        /// </summary>
        [Event(ID_UpdatesAvailable, Level = EventLevel.Informational, Message = "Updates available")]
        public void UpdatesAvailable(bool available, bool elevationRequired, string version, string autoUpdateFrom)
        {
            // No typed WriteEvent overload takes (bool, bool, string, string), so this call goes
            // through the params object[] overload. That overload lacks the null-to-empty handling
            // of the typed string overloads, hence the two coalesces. A new event whose argument
            // mix has no typed overload needs the same care.
            WriteEvent(ID_UpdatesAvailable, available, elevationRequired, version ?? string.Empty, autoUpdateFrom ?? string.Empty);
        }

        [Event(ID_SetInstallationSource, Level = EventLevel.Informational, Message = "Setting installation source")]
        public void SetInstallationSource(string source)
        {
            WriteEvent(ID_SetInstallationSource, source);
        }

        [Event(ID_ResourceRemoved, Level = EventLevel.Verbose)]
        public void ResourceRemoved(string name)
        {
            // ResourceRemoved is declared before ResourceAdded although its ID is higher (2050
            // versus 2049). IDs, not declaration order, identify events.
            WriteEvent(ID_ResourceRemoved, name);
        }

        [Event(ID_ResourceAdded, Level = EventLevel.Verbose)]
        public void ResourceAdded(string name)
        {
            WriteEvent(ID_ResourceAdded, name);
        }

        /// <summary>
        /// The elapsed time is passed as text because manifest-based EventSource events have no
        /// TimeSpan field type.
        /// </summary>
        [Event(ID_Performance, Level = EventLevel.Informational, Message = "Performance")]
        public void Performance(string message, string elapsedTime)
        {
            // Two strings match the typed WriteEvent(int, string, string) overload, so no object
            // array is built for this call.
            WriteEvent(ID_Performance, message, elapsedTime);
        }

        [Event(ID_ApplicationStateSaved, Level = EventLevel.Verbose)]
        public void ApplicationStateSaved(string appName)
        {
            WriteEvent(ID_ApplicationStateSaved, appName);
        }

        /// <summary>
        /// Errors arrive as text; EventSource payloads cannot carry Exception objects, so callers
        /// format them before logging. This event is also the catch-all under ID 9000, separate
        /// from the area-specific error events.
        /// </summary>
        [Event(ID_Exception, Level = EventLevel.Error, Message = "An error occured")]
        public void Error(string error)
        {
            WriteEvent(ID_Exception, error);
        }

        [Event(ID_CopyDirectory, Level = EventLevel.Verbose, Message = "Copy directory")]
        public void CopyDirectory(string sourceDir, string targetDir)
        {
            // Unlike CopyFile, this event has no place field. The payload is just sourceDir
            // followed by targetDir.
            WriteEvent(ID_CopyDirectory, sourceDir, targetDir);
        }

        [Event(ID_CopyFile, Level = EventLevel.Verbose)]
        public void CopyFile(string place, string sourcePath, string targetPath)
        {
            // Three strings match WriteEvent(int, string, string, string), the widest typed
            // all-string overload. Adding a fourth string parameter would move the call onto the
            // params object[] overload.
            WriteEvent(ID_CopyFile, place, sourcePath, targetPath);
        }

        /// <summary>
        /// Logged at Verbose, so a log captured at Informational contains Starting and Started but
        /// not this closing event.
        /// </summary>
        [Event(ID_Exit, Level = EventLevel.Verbose, Message = "Application closed")]
        public void Exit(int exitCode)
        {
            WriteEvent(ID_Exit, exitCode);
        }

        // Installer
        [Event(1001, Level = EventLevel.Informational, Message = "Installation started")]
        public void InstallationStarted()
        {
            // 1001 and 1002 carry no payload, so the length of a run can be read only from their
            // timestamps.
            WriteEvent(1001);
        }

        [Event(1002, Level = EventLevel.Informational, Message = "Installation finished successfully")]
        public void InstallationSuccessful()
        {
            WriteEvent(1002);
        }

        [Event(ID_InstallationError, Level = EventLevel.Error, Message = "Installation error")]
        public void InstallationError(string message)
        {
            // 1003 is the only constant-backed ID among 1001–1005; its neighbours are written as
            // literals.
            WriteEvent(ID_InstallationError, message);
        }

        [Event(1004, Level = EventLevel.Verbose, Message = "Preparing installation")]
        public void InstallationPrepareStart()
        {
            // The preparation events 1004 and 1005 are Verbose, while the 1001 and 1002 pair is
            // Informational. A log captured at Informational therefore shows that a run started
            // and finished but not its preparation.
            WriteEvent(1004);
        }

        /// <summary>
        /// The phase count is recorded so a log reader can compare it with the step start and
        /// finish events that follow.
        /// </summary>
        [Event(1005, Level = EventLevel.Verbose, Message = "Installation prepared")]
        public void InstallationPrepareFinish(int phases)
        {
            WriteEvent(1005, phases);
        }
        
        /// <summary>
        /// The port goes out as an int field, so listeners can filter on it numerically.
        /// </summary>
        [Event(1009, Level = EventLevel.Warning, Message = "Cannot listen on port")]
        public void CannotListenOnPort(int port, string message)
        {
            // An int followed by a string matches the typed WriteEvent(int, int, string) overload,
            // so this call allocates no object array.
            WriteEvent(1009, port, message);
        }

        [Event(ID_KillProcess, Level = EventLevel.Verbose, Message = "Killing process")]
        public void KillProcess(int processId, string processName)
        {
            // This event has the same (int, string) shape as CannotListenOnPort, with processId as
            // the first payload field.
            WriteEvent(ID_KillProcess, processId, processName);
        }

        [Event(ID_ProcessStopFinished, Level = EventLevel.Verbose, Message = "Process stopped successfully")]
        public void ProcessStopFinished(string processName)
        {
            WriteEvent(ID_ProcessStopFinished, processName);
        }

        [Event(1014, Level = EventLevel.Verbose, Message = "Starting hosts")]
        public void InstallationStartHostStart(string path)
        {
            WriteEvent(1014, path);
        }

        [Event(1015, Level = EventLevel.Verbose, Message = "Hosts started successfully")]
        public void InstallationStartHostFinish()
        {
            WriteEvent(1015);
        }

        [Event(1016, Level = EventLevel.Error, Message = "Failed to start hosts")]
        public void InstallationStartHostNotFound()
        {
            // This Error event has no payload. The path logged by 1014 is the only record of which
            // hosts were involved.
            WriteEvent(1016);
        }

        [Event(ID_DeleteFile, Level = EventLevel.Verbose)]
        public void DeleteFile(string place, string path)
        {
            WriteEvent(ID_DeleteFile, place, path);
        }

        [Event(ID_DeleteFileFailed, Level = EventLevel.Error)]
        public void DeleteFileFailed(string place, string path, string message)
        {
            // Failure events repeat place and path and add the failure text as a third field at
            // Error level, while the matching success events are Verbose.
            WriteEvent(ID_DeleteFileFailed, place, path, message);
        }

        [Event(ID_MoveFile, Level = EventLevel.Verbose)]
        public void MoveFile(string place, string path)
        {
            WriteEvent(ID_MoveFile, place, path);
        }

        [Event(ID_MoveFileFailed, Level = EventLevel.Error)]
        public void MoveFileFailed(string place, string path, string message)
        {
            WriteEvent(ID_MoveFileFailed, place, path, message);
        }

        [Event(ID_DeleteDirectory, Level = EventLevel.Verbose)]
        public void DeleteDirectory(string place, string path)
        {
            WriteEvent(ID_DeleteDirectory, place, path);
        }

        [Event(ID_DeleteDirectoryFailed, Level = EventLevel.Error)]
        public void DeleteDirectoryFailed(string place, string path, string message)
        {
            WriteEvent(ID_DeleteDirectoryFailed, place, path, message);
        }

        [Event(ID_CreateFile, Level = EventLevel.Verbose)]
        public void CreateFile(string place, string path)
        {
            WriteEvent(ID_CreateFile, place, path);
        }

        [Event(ID_InstallingNugetPages, Level = EventLevel.Verbose, Message = "Installing NuGet packages")]
        public void InstallationPackagesStart(int count)
        {
            // The count is the only payload, written as an int field through WriteEvent(int, int).
            // The event pairs by name with InstallationPackagesFinish (1021).
            WriteEvent(ID_InstallingNugetPages, count);
        }

        [Event(ID_InstallingApplicationNugetPages, Level = EventLevel.Verbose, Message = "Installing application packages")]
        public void InstallationApplicationPackagesStart()
        {
            WriteEvent(ID_InstallingApplicationNugetPages);
        }

        [Event(ID_InstallationPackageInstallStart, Level = EventLevel.Verbose, Message = "Installing package")]
        public void InstallationPackageInstallStart(string id, string requestedVersion, string target)
        {
            // Fields are id, requestedVersion and target. The uninstall counterpart, 2020, names
            // its second field version, so a consumer reading both must map different field names.
            WriteEvent(ID_InstallationPackageInstallStart, id, requestedVersion, target);
        }

        [Event(1021, Level = EventLevel.Verbose, Message = "All packages installed")]
        public void InstallationPackagesFinish()
        {
            WriteEvent(1021);
        }

        [Event(1023, Level = EventLevel.Verbose, Message = "All application packages installed")]
        public void InstallationApplicationPackagesFinish()
        {
            WriteEvent(1023);
        }

        [Event(ID_ConfigurationPrintSetting, Level = EventLevel.Verbose)]
        public void ConfigurationPrintSetting(string setting, string value)
        {
            WriteEvent(ID_ConfigurationPrintSetting, setting, value);
        }

        [Event(ID_InstallationBackup, Level = EventLevel.Verbose, Message = "Creating Backup Folder")]
        public void CreatingBackupFolder(string folder)
        {
            // CreatingBackupFolder (1024) and CreatedBackupDirectory (1025) both carry a folder
            // field. Only the first has a Message.
            WriteEvent(ID_InstallationBackup, folder);
        }

        [Event(ID_CreatedBackupDirectory, Level = EventLevel.Verbose)]
        public void CreatedBackupDirectory(string folder)
        {
            WriteEvent(ID_CreatedBackupDirectory, folder);
        }

        [Event(1026, Level = EventLevel.Error)]
        public void CreatingBackupFailed(string message)
        {
            // A backup failure is logged at Error, while a failure to remove a backup (1030) is
            // only a Warning.
            WriteEvent(1026, message);
        }

        [Event(ID_InstallationRollingBack, Level = EventLevel.Verbose)]
        public void InstallationRollingBack(string folder)
        {
            WriteEvent(ID_InstallationRollingBack, folder);
        }

        [Event(1028, Level = EventLevel.Verbose)]
        public void InstallationRolledBackSuccessfully(string folder)
        {
            WriteEvent(1028, folder);
        }

        [Event(1029, Level = EventLevel.Error)]
        public void InstallationRollBackFailed(string message)
        {
            // Rollback is Verbose on start (1027) and success (1028) but Error on failure, so an
            // Informational log shows only failed rollbacks.
            WriteEvent(1029, message);
        }

        [Event(1030, Level = EventLevel.Warning)]
        public void InstallationRemoveBackupFailed(string message)
        {
            WriteEvent(1030, message);
        }

        [Event(1031, Level = EventLevel.Error)]
        public void InstallationStopServiceFailed(string message)
        {
            WriteEvent(1031, message);
        }

        [Event(1032, Level = EventLevel.Warning)]
        public void InstallationDbBackupCannotConnect(string message)
        {
            WriteEvent(1032, message);
        }

        [Event(1033, Level = EventLevel.Verbose, Message = "No backup file found, skipping")]
        public void InstallationDbBackupNoFile()
        {
            // No payload. Its Verbose level sets it below the Warning for a failed database
            // connection (1032) just above.
            WriteEvent(1033);
        }

        [Event(1037, Level = EventLevel.Verbose, Message = "Uninstalling bundle")]
        public void InstallationPrerequisiteBundleUninstallStart(string path, string arguments)
        {
            // The bundle path and arguments are logged as separate fields. The bundle's exit code
            // arrives later as an int in 1038.
            WriteEvent(1037, path, arguments);
        }

        [Event(1038, Level = EventLevel.Verbose, Message = "Bundle uninstallation finished")]
        public void InstallationPrerequisiteBundleUninstallFinish(int exitCode)
        {
            WriteEvent(1038, exitCode);
        }

        [Event(ID_ReserveHttp, Level = EventLevel.Verbose)]
        public void ReserveHttp(string baseUrl)
        {
            WriteEvent(ID_ReserveHttp, baseUrl);
        }

        [Event(ID_ReserveHttpFailed, Level = EventLevel.Error)]
        public void ReserveHttpFailed(string baseUrl, string message)
        {
            // Both Error-level failure variants keep the URL as their first field, so a consumer
            // can key 1040 and 1042 the same way.
            WriteEvent(ID_ReserveHttpFailed, baseUrl, message);
        }

        [Event(ID_ReserveSingleHttp, Level = EventLevel.Verbose)]
        public void ReserveSingleHttp(string url)
        {
            WriteEvent(ID_ReserveSingleHttp, url);
        }

        [Event(ID_ReserveSingleHttpFailed, Level = EventLevel.Error)]
        public void ReserveSingleHttpFailed(string url, string message)
        {
            WriteEvent(ID_ReserveSingleHttpFailed, url, message);
        }

        /// <summary>
        /// The code field sits between url and message. Callers must pass the arguments in this
        /// order because the payload is positional.
        /// </summary>
        [Event(ID_ReserveSingleHttpFailedWarning, Level = EventLevel.Warning)]
        public void ReserveSingleHttpFailedWarning(string url, int code, string message)
        {
            // No typed overload matches (string, int, string), so this call builds an object array
            // and boxes code every time it runs, whether or not a listener is enabled.
            WriteEvent(ID_ReserveSingleHttpFailedWarning, url, code, message);
        }

        [Event(1044, Level = EventLevel.Informational)]
        public void InstallationStepStartInfo(string step)
        {
            // 1044 and 1045 are Informational, so step boundaries show in logs that omit the
            // Verbose detail between them. Both carry the same single step field.
            WriteEvent(1044, step);
        }

        [Event(1045, Level = EventLevel.Informational)]
        public void InstallationStepFinishInfo(string step)
        {
            WriteEvent(1045, step);
        }

        /// <summary>
        /// Logged as a warning rather than an error; expected and actual are both recorded so the
        /// difference can be read from the payload alone.
        /// </summary>
        [Event(1046, Level = EventLevel.Warning, Message = "Step count mismatch")]
        public void StepCountMismatch(string installerStepType, int expected, int actual)
        {
            // This call matches the typed WriteEvent(int, string, int, int) overload. For example,
            // expected 5 and actual 4 are recorded as the fields installerStepType, 5, 4.
            WriteEvent(1046, installerStepType, expected, actual);
        }

        [Event(1047, Level = EventLevel.Warning, Message = "Retrieving service process information using WMI failed.")]
        public void InstallationRetrieveServiceInfoFailed()
        {
            // This Warning has no payload, so the reason the WMI query failed is not recorded.
            WriteEvent(1047);
        }

        /// <summary>
        /// The attribute and WriteEvent both use ID_NotInstalledSkippingBackup. The ID given to
        /// WriteEvent selects which event's metadata the payload is recorded under.
        /// </summary>
        [Event(ID_NotInstalledSkippingBackup, Level = EventLevel.Verbose)]
        public void NotInstalledSkippingBackup()
        {
            WriteEvent(ID_NotInstalledSkippingBackup);
        }

        [Event(2013, Level = EventLevel.Verbose)]
        public void BackupFolderMissing(string folder)
        {
            // BackupFolderMissing is Verbose, not Warning, so a missing backup folder is absent
            // from logs captured at Informational.
            WriteEvent(2013, folder);
        }

        [Event(ID_KillingProcessFailed, Level = EventLevel.Warning, Message = "Killing process failed")]
        public void KillingProcessFailed(string procName, string message)
        {
            // Kill failures for a process (2014) and for a child process (2042) are both Warning,
            // each with the process name and failure text.
            WriteEvent(ID_KillingProcessFailed, procName, message);
        }

        [Event(ID_KillingChildProcessFailed, Level = EventLevel.Warning, Message = "Killing child process failed")]
        public void KillingChildProcessFailed(string procName, string message)
        {
            WriteEvent(ID_KillingChildProcessFailed, procName, message);
        }

        [Event(2015, Level = EventLevel.Informational)]
        public void RestartingElevated()
        {
            WriteEvent(2015);
        }

        [Event(2016, Level = EventLevel.Informational)]
        public void CleaningBeforeAppExit()
        {
            // 2015 and 2016 have no payload and are Informational, so they appear in default-level
            // logs.
            WriteEvent(2016);
        }

        [Event(2020, Level = EventLevel.Verbose, Message = "Uninstalling package")]
        public void InstallationPackageUninstallStart(string id, string version, string target)
        {
            WriteEvent(2020, id, version, target);
        }

        [Event(ID_PrerequisiteInstallationStart, Level = EventLevel.Verbose, Message = "Installing prerequisite")]
        public void PrerequisiteInstallationStart(string prerequisite)
        {
            WriteEvent(ID_PrerequisiteInstallationStart, prerequisite);
        }

        [Event(ID_PrerequisiteInstallationFinished, Level = EventLevel.Verbose, Message = "Prerequisite installation finished")]
        public void PrerequisiteInstallationFinished(string prerequisite, string result)
        {
            // result is free text, so whatever string the caller formats is what is stored.
            WriteEvent(ID_PrerequisiteInstallationFinished, prerequisite, result);
        }

        /// <summary>
        /// The exception parameter is a string for the same reason as in Error: only primitive,
        /// string and similar field types can be written.
        /// </summary>
        [Event(1008, Level = EventLevel.Error, Message = "Failed to install prerequisite")]
        public void PrerequisiteInstallationError(string prerequisite, string exception)
        {
            // The ID is a literal, although 1006 and 1007 beside it are constants.
            WriteEvent(1008, prerequisite, exception);
        }

        [Event(ID_UninstallationPrerequisitiesStart, Level = EventLevel.Verbose, Message = "Uninstalling prerequisite")]
        public void PrerequisiteUninstallationStart(string prerequisite)
        {
            WriteEvent(ID_UninstallationPrerequisitiesStart, prerequisite);
        }

        [Event(2028, Level = EventLevel.Verbose, Message = "Prerequisite uninstallation finished")]
        public void PrerequisiteUninstallationFinished(string prerequisite, string result)
        {
            WriteEvent(2028, prerequisite, result);
        }

        [Event(2029, Level = EventLevel.Error, Message = "Failed to uninstall prerequisites")]
        public void PrerequisiteUninstallationError(string prerequisite, string exception)
        {
            // The uninstall trio 2027–2029 has the same field layout as install and repair, so one
            // consumer handler can read all three families.
            WriteEvent(2029, prerequisite, exception);
        }

        [Event(ID_PrerequisiteRepairStart, Level = EventLevel.Verbose, Message = "Repairing prerequisite")]
        public void PrerequisiteRepairStart(string prerequisite)
        {
            WriteEvent(ID_PrerequisiteRepairStart, prerequisite);
        }

        [Event(ID_PrerequisiteRepairFinished, Level = EventLevel.Verbose, Message = "Prerequisite reparation finished")]
        public void PrerequisiteRepairFinished(string prerequisite, string result)
        {
            WriteEvent(ID_PrerequisiteRepairFinished, prerequisite, result);
        }

        [Event(ID_PrerequisiteRepairFailed, Level = EventLevel.Error, Message = "Failed to repair prerequisite")]
        public void PrerequisiteRepairError(string prerequisite, string exception)
        {
            // The constant says Failed but the method is PrerequisiteRepairError, and the event is
            // published under the method's name.
            WriteEvent(ID_PrerequisiteRepairFailed, prerequisite, exception);
        }

        [Event(2030, Level = EventLevel.Verbose, Message = "Checking if prerequisite is installed")]
        public void DetectIfPrerequisiteIsInstalledStart(string prerequisite)
        {
            WriteEvent(2030, prerequisite);
        }

        /// <summary>
        /// Records the detection result as a bool field alongside the prerequisite name. It pairs
        /// with DetectIfPrerequisiteIsInstalledStart (2030) for timing the check.
        /// </summary>
        [Event(2031, Level = EventLevel.Verbose, Message = "Checking if prerequisite is installed - finished")]
        public void DetectIfPrerequisiteIsInstalledFinished(string prerequisite, bool isInstalled)
        {
            // No WriteEvent overload takes a bool, so this call goes through the object array
            // overload and boxes isInstalled.
            WriteEvent(2031, prerequisite, isInstalled);
        }

        [Event(2032, Level = EventLevel.Verbose, Message = "Validating prerequisite")]
        public void ValidatePrerequisiteStart(string prerequisite, string action)
        {
            WriteEvent(2032, prerequisite, action);
        }

        [Event(2033, Level = EventLevel.Verbose, Message = "Prerequisite validation finished")]
        public void ValidatePrerequisiteFinished(string prerequisite, string action, string message)
        {
            // Validation start and finish share prerequisite and action as their first two fields;
            // the finish event adds message as a third.
            WriteEvent(2033, prerequisite, action, message);
        }

        [Event(2034, Level = EventLevel.Warning, Message = "Failed to read shortcut")]
        public void ShortcutReadFailed(string filename, string message)
        {
            WriteEvent(2034, filename, message);
        }

        [Event(2040, Level = EventLevel.Warning, Message = "Elevation detection failed")]
        public void ElevationDetectionFailed(string message)
        {
            WriteEvent(2040, message);
        }

        [Event(ID_NoProcessFound, Level = EventLevel.Informational, Message = "Process not found")]
        public void NoProcessesFound(string processName)
        {
            // This event is Informational, so a missing process is reported below the Warning
            // level used by 2014 and 2042.
            WriteEvent(ID_NoProcessFound, processName);
        }

        [Event(ID_ProcessStarted, Level = EventLevel.Verbose)]
        public void ProcessStarted(string place, string name, string arguments)
        {
            // The process arguments are stored as the third field, after place and name.
            WriteEvent(ID_ProcessStarted, place, name, arguments);
        }

        /// <summary>
        /// Only the package content is removed; the message records that *.nupkg files stay in
        /// place.
        /// </summary>
        [Event(ID_RemoveInstalledPackageContent, Level = EventLevel.Informational, Message = "Removing installed package content (leaving only *.nupkg in place)")]
        public void RemoveInstalledPackageContent(string module)
        {
            WriteEvent(ID_RemoveInstalledPackageContent, module);
        }

        [Event(ID_FolderMarkedForDeletingNotFound, Level = EventLevel.Warning, Message = "Folder marked for deleting not found")]
        public void FolderMarkedForDeletingNotFound(string path)
        {
            WriteEvent(ID_FolderMarkedForDeletingNotFound, path);
        }

        [Event(ID_CreateInstallUiFailed, Level = EventLevel.Warning, Message = "Failed to create custom install UI")]
        public void CreateInstallUiFailed(string application, string message)
        {
            WriteEvent(ID_CreateInstallUiFailed, application, message);
        }

        [Event(ID_RegisterAppToBeLaunchedAfterWindowsRestart, Level = EventLevel.Warning, Message = "Register application to be launched after Windows restart")]
        public void RegisterAppToBeLaunchedAfterWindowsRestart(string commandLine)
        {
            // This event is logged at Warning, so it shows in logs filtered to Warning and above.
            // The command line is its only field.
            WriteEvent(ID_RegisterAppToBeLaunchedAfterWindowsRestart, commandLine);
        }

        [Event(7501, Level = EventLevel.Informational, Message = "Installing database")]
        public void InstallDatabase(string resource)
        {
            // The database lifecycle events 7501–7504 are Informational and each carries only the
            // resource name.
            WriteEvent(7501, resource);
        }

        [Event(7502, Level = EventLevel.Informational, Message = "Uninstalling database")]
        public void UninstallDatabase(string resource)
        {
            WriteEvent(7502, resource);
        }

        [Event(7503, Level = EventLevel.Informational, Message = "Backing up database")]
        public void DatabaseBackup(string resource)
        {
            WriteEvent(7503, resource);
        }

        [Event(7504, Level = EventLevel.Informational, Message = "Restoring database")]
        public void DatabaseRestore(string resource)
        {
            WriteEvent(7504, resource);
        }

        [Event(7505, Level = EventLevel.Error, Message = "Get application metadata error")]
        public void GetApplicationMetadataError(string application, string message)
        {
            // 7505 sits in the database range but takes an application name and message, at Error
            // level.
            WriteEvent(7505, application, message);
        }

        [Event(ID_RollbackDatabase, Level = EventLevel.Informational, Message = "Rollback database")]
        public void RollbackDatabase(string resource)
        {
            WriteEvent(ID_RollbackDatabase, resource);
        }

        [Event(ID_DatabaseDoesnExist, Level = EventLevel.Informational, Message = "Database doesn't exist")]
        public void DatabaseDoesntExist(string databaseName)
        {
            // The constant is ID_DatabaseDoesnExist, but the event is published as
            // DatabaseDoesntExist, after the method.
            WriteEvent(ID_DatabaseDoesnExist, databaseName);
        }

        [Event(ID_DatabaseWarning, Level = EventLevel.Warning, Message = "Database warning")]
        public void DatabaseWarning(string msg)
        {
            WriteEvent(ID_DatabaseWarning, msg);
        }

        [Event(ID_SetupStateFileNotFound, Level = EventLevel.Warning, Message = "Setup state file not found")]
        public void SetupStateFileNotFound(string path)
        {
            // This event is Warning, while the related 8011 uses the Informational default.
            WriteEvent(ID_SetupStateFileNotFound, path);
        }

        /// <summary>
        /// No Level is set, so the attribute's default of Informational applies. A listener enabled
        /// only for Warning and above does not receive this event, unlike SetupStateFileNotFound.
        /// </summary>
        [Event(ID_SetupStateFileSourceLocationEmpty, Message = "Setup state file: Parameter SourceLocation was empty")]
        public void SetupStateFileSourceLocationEmpty()
        {
            WriteEvent(ID_SetupStateFileSourceLocationEmpty);
        }

        [Event(ID_DownloadingLatestAppsFailed, Level = EventLevel.Error, Message = "Download latest apps failed")]
        public void DownloadingLatestAppsFailed(string message)
        {
            // Both update-related failures, 8012 and 8020, are Error and carry only message text.
            WriteEvent(ID_DownloadingLatestAppsFailed, message);
        }

        [Event(ID_ManagerUpdateFailed, Level = EventLevel.Error, Message = "Manager update failed")]
        public void ManagerUpdateFailed(string message)
        {
            WriteEvent(ID_ManagerUpdateFailed, message);
        }

        /// <summary>
        /// The whole list travels as one string field. ETW rejects events larger than 64 KB, so a
        /// very long list sent to an ETW session is not written at all; it is not cut short.
        /// </summary>
        [Event(ID_RequestedPackages, Level = EventLevel.Verbose, Message = "Installation planner: requested packages")]
        public void LogRequestedPackages(string packages)
        {
            WriteEvent(ID_RequestedPackages, packages);
        }

        [Event(ID_InstalledPackages, Level = EventLevel.Verbose, Message = "Installation planner: installed packages")]
        public void LogInstalledPackages(string packages)
        {
            // Like every planner list event, this one receives the list already formatted as one
            // string, so its layout is set by the caller.
            WriteEvent(ID_InstalledPackages, packages);
        }

        [Event(ID_PackagesToInstall, Level = EventLevel.Verbose, Message = "Installation planner: packages to install")]
        public void LogPackagesToInstall(string packages)
        {
            WriteEvent(ID_PackagesToInstall, packages);
        }

        [Event(ID_PackagesToUninstall, Level = EventLevel.Verbose, Message = "Installation planner: packages to uninstall")]
        public void LogPackagesToUninstall(string packages)
        {
            WriteEvent(ID_PackagesToUninstall, packages);
        }

        [Event(ID_PackagesToUpgrade, Level = EventLevel.Verbose, Message = "Installation planner: packages to upgrade")]
        public void LogPackagesToUpgrade(string packages)
        {
            WriteEvent(ID_PackagesToUpgrade, packages);
        }

        [Event(ID_PackagesToDowngrade, Level = EventLevel.Verbose, Message = "Installation planner: packages to downgrade")]
        public void LogPackagesToDowngrade(string packages)
        {
            WriteEvent(ID_PackagesToDowngrade, packages);
        }

        [Event(ID_PackagesWithoutChange, Level = EventLevel.Verbose, Message = "Installation planner: packages without change")]
        public void LogPackagesWithoutChange(string packages)
        {
            WriteEvent(ID_PackagesWithoutChange, packages);
        }

        [Event(ID_PackagesErrors, Level = EventLevel.Verbose, Message = "Installation planner: packages errors")]
        public void LogPackagesErrors(string packages)
        {
            // The errors list is still Verbose, so planner errors are not visible through this
            // event in Informational logs.
            WriteEvent(ID_PackagesErrors, packages);
        }

        [Event(ID_RequestedResources, Level = EventLevel.Verbose, Message = "Installation planner: requested resources")]
        public void LogRequestedResources(string packages)
        {
            // For resource events the payload field is also named packages, because field names
            // come from parameter names. Renaming the parameter changes the field that consumers
            // read.
            WriteEvent(ID_RequestedResources, packages);
        }

        [Event(ID_InstalledResources, Level = EventLevel.Verbose, Message = "Installation planner: installed resources")]
        public void LogInstalledResources(string packages)
        {
            WriteEvent(ID_InstalledResources, packages);
        }

        [Event(ID_ResourcesToInstall, Level = EventLevel.Verbose, Message = "Installation planner: resources to install")]
        public void LogResourcesToInstall(string packages)
        {
            WriteEvent(ID_ResourcesToInstall, packages);
        }

        [Event(ID_ResourcesToUninstall, Level = EventLevel.Verbose, Message = "Installation planner: resources to uninstall")]
        public void LogResourcesToUninstall(string packages)
        {
            // Resource list methods reuse the packages parameter name throughout, so each event's
            // payload field is named packages.
            WriteEvent(ID_ResourcesToUninstall, packages);
        }

        [Event(ID_ResourcesToUpgrade, Level = EventLevel.Verbose, Message = "Installation planner: resources to upgrade")]
        public void LogResourcesToUpgrade(string packages)
        {
            WriteEvent(ID_ResourcesToUpgrade, packages);
        }

        [Event(ID_ResourcesToDowngrade, Level = EventLevel.Verbose, Message = "Installation planner: resources to downgrade")]
        public void LogResourcesToDowngrade(string packages)
        {
            WriteEvent(ID_ResourcesToDowngrade, packages);
        }

        [Event(ID_ResourcesWithoutChange, Level = EventLevel.Verbose, Message = "Installation planner: resources without change")]
        public void LogResourcesWithoutChange(string packages)
        {
            WriteEvent(ID_ResourcesWithoutChange, packages);
        }

        [Event(ID_ResourcesErrors, Level = EventLevel.Verbose, Message = "Installation planner: resources errors")]
        public void LogResourcesErrors(string packages)
        {
            WriteEvent(ID_ResourcesErrors, packages);
        }

        /// <summary>
        /// Informational rather than Verbose, so this planner decision shows up even when the other
        /// planner lists are filtered out.
        /// </summary>
        [Event(ID_SqlServerFilteredOut, Level = EventLevel.Informational, Message = "Installation planner: SQL server prerequisity package filtered out due to not existing managed resources")]
        public void SqlServerFilteredOut()
        {
            // This event has no payload. It records only that the filtering happened, not which
            // package was removed.
            WriteEvent(ID_SqlServerFilteredOut);
        }
    }
}
