/*
 * Defines the structured events the common manager code writes through .NET EventSource, covering
 * directory deletion and file copy failures, module script execution, process killing, and file
 * system helper warnings and errors. Callers reach it through the static Log instance and call one
 * method per event; each method passes its event ID and arguments to WriteEvent. The ID in each
 * Event attribute must equal the first WriteEvent argument, and the arguments must follow the
 * method's parameters in order and type, or the runtime rejects or misreports the event. Message
 * templates number the parameters from {0} in declaration order.
 */
using System.Diagnostics.Tracing;
using Eldatix.CD.Manager.Common.Helpers;

namespace Eldatix.CD.Manager.Common.Logging
{
    /// <summary>
    /// The provider name listeners enable to receive these events; it repeats the EventSourceName
    /// constant, and the two strings need to stay equal for code that looks the source up by the
    /// constant.
    /// </summary>
    [EventSource(Name = "Eldatix-CD-Common")]
    public class CommonEventSource : EventSource
    {
        // Singleton pattern necessary when multiple log targets are required
        public static CommonEventSource Log = new CommonEventSource();
        /// <summary>
        /// Same text as the Name in the EventSource attribute, so listeners can refer to the
        /// provider without repeating the literal.
        /// </summary>
        public const string EventSourceName = "Eldatix-CD-Common";

        #region Event IDs

        /// <summary>
        /// IDs must be unique within this source. The constants cover the 9001-9003, 5001-5008 and
        /// 1000-1022 ranges, while other events below use the literals 1046, 1047, 9990 and
        /// 9995-9999, so a new ID has to avoid both sets.
        /// </summary>
        private const int ID_DeleteDirectoryFailed = 9001;
        private const int ID_Exception = 9002;
        private const int ID_CopyFileFailed = 9003;

        /// <summary>
        /// Module script lifecycle IDs; the script executor in this assembly raises every one of
        /// them except InstallPsNotFound.
        /// </summary>
        private const int ID_InitializingInstallPs = 5001;
        private const int ID_InstallPsInitilized = 5002;
        private const int ID_InstallPsNotFound = 5003;
        private const int ID_InstallPsCreatingTemp = 5004;
        private const int ID_InstallPsDeletingTemp = 5005;
        private const int ID_InstallPsCopingToTemp = 5006;
        private const int ID_InstallPsExecuting = 5007;
        private const int ID_InstallPsExecuted = 5008;

        /// <summary>
        /// File system helper IDs, mostly in Warning and Error pairs so a caller can report the
        /// same condition at either level; the first action argument of each names the operation
        /// that hit it.
        /// </summary>
        private const int ID_RemoveReadonlyAttributeFailedWarning = 1000;
        private const int ID_FileExistsWarning = 1001;
        private const int ID_FileExistsError = 1002;
        private const int ID_DirectoryExistsWarning = 1003;
        private const int ID_DirectoryExistsError = 1004;
        private const int ID_DirectoryDoesNotExistWarning = 1005;
        private const int ID_DirectoryDoesNotExistError = 1006;
        private const int ID_FileDoesNotExistWarning = 1007;
        private const int ID_FileDoesNotExistError = 1008;
        private const int ID_GetDirectoryEntriesFailed = 1009;
        private const int ID_DeleteFileFailedWarning = 1010;
        private const int ID_DeleteFileFailedError = 1011;
        private const int ID_DeleteDirectoryFailedWarning = 1012;
        private const int ID_DeleteDirectoryFailedError = 1013;
        private const int ID_MoveFileFailedWarning = 1014;
        private const int ID_MoveFileFailedError = 1015;
        private const int ID_MoveDirectoryFailedWarning = 1016;
        private const int ID_MoveDirectoryFailedError = 1017;
        private const int ID_CopyFileFailedWarning = 1018;
        private const int ID_CopyFileFailedError = 1019;
        private const int ID_CopyDirectoryFailedWarning = 1020;
        private const int ID_CopyDirectoryFailedError = 1021;
        private const int ID_CreateDirectoryFailed = 1022;
        #endregion

        /// <summary>
        /// Event 9003 at Warning level; sourcePath fills {0}, targetPath {1} and message {2}.
        /// </summary>
        [Event(ID_CopyFileFailed, Message = "Copying of file \"{0}\" to \"{1}\" failed ({2})", Level = EventLevel.Warning)]
        public void CopyFileFailed(string sourcePath, string targetPath, string message)
        {
            WriteEvent(ID_CopyFileFailed, sourcePath, targetPath, message);
        }

        /// <summary>
        /// The message template uses only path and message; filesLeftInFolder travels in the event
        /// payload but does not appear in the formatted text.
        /// </summary>
        [Event(ID_DeleteDirectoryFailed, Message = "Deletion of directory \"{0}\" failed ({1})", Level = EventLevel.Warning)]
        public void DeleteDirectoryFailed(string path, string message, string filesLeftInFolder)
        {
            WriteEvent(ID_DeleteDirectoryFailed, path, message, filesLeftInFolder);
        }

        /// <summary>
        /// Generic error event; callers in the executor pass the full exception text from ToString,
        /// including its stack trace.
        /// </summary>
        [Event(ID_Exception, Message = "An error occured", Level = EventLevel.Error)]
        public void Error(string error)
        {
            WriteEvent(ID_Exception, error);
        }

        /// <summary>
        /// Internal, so only code in this assembly can raise it. The bool argument matches no typed
        /// WriteEvent overload, so the call goes through the params object array form, which boxes
        /// each value.
        /// </summary>
        [Event(ID_InitializingInstallPs, Message = "Initializing module script", Level = EventLevel.Informational)]
        internal void InitializingInstallPs(bool runInTempDir, string action, string modules)
        {
            WriteEvent(ID_InitializingInstallPs, runInTempDir, action, modules);
        }

        /// <summary>
        /// Verbose level, so a listener enabled only at Informational or above does not see it.
        /// </summary>
        [Event(ID_InstallPsInitilized, Message = "Module script initialized", Level = EventLevel.Verbose)]
        internal void InstallPsInitilized()
        {
            WriteEvent(ID_InstallPsInitilized);
        }

        /// <summary>
        /// Carries the missing script file name in the payload; the message text itself does not
        /// include it.
        /// </summary>
        [Event(ID_InstallPsNotFound, Message = "Module script not found", Level = EventLevel.Informational)]
        internal void InstallPsNotFound(string fileName)
        {
            WriteEvent(ID_InstallPsNotFound, fileName);
        }

        /// <summary>
        /// The template has no placeholders, so tempPath is visible only in the payload.
        /// </summary>
        [Event(ID_InstallPsCreatingTemp, Message = "Creating temp directory", Level = EventLevel.Verbose)]
        internal void InstallPsCreatingTemp(string tempPath)
        {
            WriteEvent(ID_InstallPsCreatingTemp, tempPath);
        }

        [Event(ID_InstallPsDeletingTemp, Message = "Deleting temp directory", Level = EventLevel.Verbose)]
        internal void InstallPsDeletingTemp(string tempPath)
        {
            WriteEvent(ID_InstallPsDeletingTemp, tempPath);
        }

        /// <summary>
        /// Raised before a module's PackageRoot directory is copied; path is the source and
        /// tempPath the target.
        /// </summary>
        [Event(ID_InstallPsCopingToTemp, Message = "Copying data to temp directory", Level = EventLevel.Verbose)]
        internal void InstallPsCopingToTemp(string path, string tempPath)
        {
            WriteEvent(ID_InstallPsCopingToTemp, path, tempPath);
        }

        /// <summary>
        /// Informational while the completion event is Verbose, so a listener at Informational sees
        /// the start of a run but not its finish.
        /// </summary>
        [Event(ID_InstallPsExecuting, Message = "Executing module script", Level = EventLevel.Informational)]
        internal void ExecutingInstallPs(string message)
        {
            WriteEvent(ID_InstallPsExecuting, message);
        }

        [Event(ID_InstallPsExecuted, Message = "Module script executing finished", Level = EventLevel.Verbose)]
        internal void InstallPsExecuted(string message)
        {
            WriteEvent(ID_InstallPsExecuted, message);
        }

        /// <summary>
        /// No Message is set for 1046 and 1047, so consumers get only the payload string. Both the
        /// executor and its PowerShell message handler write error output here.
        /// </summary>
        [Event(1046, Level = EventLevel.Error)]
        internal void ExternalPsScriptError(string message)
        {
            WriteEvent(1046, message);
        }

        /// <summary>
        /// Receives every non-error PowerShell message, one event per message received from the
        /// script host.
        /// </summary>
        [Event(1047, Level = EventLevel.Informational)]
        internal void ExternalPsScriptOthers(string message)
        {
            WriteEvent(1047, message);
        }


        #region Service Engine

        /// <summary>
        /// Service engine process events use literal IDs 9990 and 9995-9999 rather than constants;
        /// the attribute ID and the WriteEvent ID must be edited together.
        /// </summary>
        [Event(9999, Message = "Killing process failed", Level = EventLevel.Warning)]
        public void KillProcessError(string processName, int processId, string killActionName, string message)
        {
            WriteEvent(9999, processName, processId, killActionName, message);
        }

        /// <summary>
        /// The template has no placeholders, so the process name, PID and killActionName appear
        /// only in the payload.
        /// </summary>
        [Event(9996, Message = "Killing process", Level = EventLevel.Warning)]
        public void KillProcessForcibly(string processName, int processId, string killActionName)
        {
            WriteEvent(9996, processName, processId, killActionName);
        }

        /// <summary>
        /// processName fills {0} and processId fills {1}; the (string, int) pair matches a typed
        /// WriteEvent overload.
        /// </summary>
        [Event(9998, Message = "Process killed {0} (PID: {1})", Level = EventLevel.Informational)]
        public void ProcessKilled(string processName, int processId)
        {
            WriteEvent(9998, processName, processId);
        }

        [Event(9997, Message = "Failed to kill process {0} (PID: {1})", Level = EventLevel.Error)]
        public void ProcessKillFailed(string processName, int processId)
        {
            WriteEvent(9997, processName, processId);
        }
        /// <summary>
        /// The exception text is passed as a string, appears only in the payload, and is not part
        /// of the message template.
        /// </summary>
        [Event(9995, Message = "Failed to kill zombie process {0} (PID: {1})", Level = EventLevel.Error)]
        public void ZombieProcessKillFailed(string processName, int processId, string exception)
        {
            WriteEvent(9995, processName, processId, exception);
        }

        /// <summary>
        /// Parameter order here is ID then name, the reverse of the other process events, so
        /// callers must pass processId first.
        /// </summary>
        [Event(9990, Message = "Process killed", Level = EventLevel.Verbose)]
        public void KillProcess(int processId, string processName)
        {
            WriteEvent(9990, processId, processName);
        }
        #endregion
        #region FileSystem Helper

        /// <summary>
        /// Raised when clearing a read-only attribute fails; action fills {0}, path {1} and the
        /// failure message {2}.
        /// </summary>
        [Event(ID_RemoveReadonlyAttributeFailedWarning, Message = "{0}: Failed to remove read-only attribute of \"{1}\" failed ({2})", Level = EventLevel.Warning)]
        public void RemoveReadonlyAttributeFailedWarning(string action, string path, string message)
        {
            WriteEvent(ID_RemoveReadonlyAttributeFailedWarning, action, path, message);
        }

        /// <summary>
        /// The Warning and Error variants share one template and differ only in ID and level,
        /// letting the caller choose the severity for an existing file.
        /// </summary>
        [Event(ID_FileExistsWarning, Message = "{0}: File already \"{1}\" exists", Level = EventLevel.Warning)]
        public void FileExistsWarning(string action, string path)
        {
            WriteEvent(ID_FileExistsWarning, action, path);
        }

        [Event(ID_FileExistsError, Message = "{0}: File already \"{1}\" exists", Level = EventLevel.Error)]
        public void FileExistsError(string action, string path)
        {
            WriteEvent(ID_FileExistsError, action, path);
        }

        /// <summary>
        /// Directory counterpart of the file exists pair, again split only by level.
        /// </summary>
        [Event(ID_DirectoryExistsWarning, Message = "{0}: Directory already \"{1}\" exists", Level = EventLevel.Warning)]
        public void DirectoryExistsWarning(string action, string path)
        {
            WriteEvent(ID_DirectoryExistsWarning, action, path);
        }

        [Event(ID_DirectoryExistsError, Message = "{0}: Directory already \"{1}\" exists", Level = EventLevel.Error)]
        public void DirectoryExistsError(string action, string path)
        {
            WriteEvent(ID_DirectoryExistsError, action, path);
        }

        /// <summary>
        /// Warning variant for a missing directory; the Error one below has the same template.
        /// </summary>
        [Event(ID_DirectoryDoesNotExistWarning, Message = "{0}: Directory \"{1}\" doesn't exist", Level = EventLevel.Warning)]
        public void DirectoryDoesNotExistWarning(string action, string path)
        {
            WriteEvent(ID_DirectoryDoesNotExistWarning, action, path);
        }

        [Event(ID_DirectoryDoesNotExistError, Message = "{0}: Directory \"{1}\" doesn't exist", Level = EventLevel.Error)]
        public void DirectoryDoesNotExistError(string action, string path)
        {
            WriteEvent(ID_DirectoryDoesNotExistError, action, path);
        }

        /// <summary>
        /// Missing file at Warning level; pairs with FileDoesNotExistError, which differs only in
        /// ID and level.
        /// </summary>
        [Event(ID_FileDoesNotExistWarning, Message = "{0}: File \"{1}\" doesn't exist", Level = EventLevel.Warning)]
        public void FileDoesNotExistWarning(string action, string path)
        {
            WriteEvent(ID_FileDoesNotExistWarning, action, path);
        }

        [Event(ID_FileDoesNotExistError, Message = "{0}: File \"{1}\" doesn't exist", Level = EventLevel.Error)]
        public void FileDoesNotExistError(string action, string path)
        {
            WriteEvent(ID_FileDoesNotExistError, action, path);
        }

        /// <summary>
        /// Single Error-level event with no Warning variant; message carries the enumeration
        /// failure text.
        /// </summary>
        [Event(ID_GetDirectoryEntriesFailed, Message = "{0}: Get files/sub-directories of \"{1}\" failed ({2})", Level = EventLevel.Error)]
        public void GetDirectoryEntriesFailed(string action, string path, string message)
        {
            WriteEvent(ID_GetDirectoryEntriesFailed, action, path, message);
        }

        /// <summary>
        /// The Warning text reads "Delete attempt of" and the Error text "Delete of"; otherwise the
        /// two file delete events share their fields.
        /// </summary>
        [Event(ID_DeleteFileFailedWarning, Message = "{0}: Delete attempt of \"{1}\" failed ({2})", Level = EventLevel.Warning)]
        public void DeleteFileFailedWarning(string action, string path, string message)
        {
            WriteEvent(ID_DeleteFileFailedWarning, action, path, message);
        }

        [Event(ID_DeleteFileFailedError, Message = "{0}: Delete of \"{1}\" failed ({2})", Level = EventLevel.Error)]
        public void DeleteFileFailedError(string action, string path, string message)
        {
            WriteEvent(ID_DeleteFileFailedError, action, path, message);
        }

        /// <summary>
        /// directoryEntriesLeftInDirectory is the fourth argument, after message, and is not
        /// referenced by the template, so it appears only in the payload.
        /// </summary>
        [Event(ID_DeleteDirectoryFailedWarning, Message = "{0}: Delete attempt of \"{1}\" failed ({2})", Level = EventLevel.Warning)]
        public void DeleteDirectoryFailedWarning(string action, string path, string message, string directoryEntriesLeftInDirectory)
        {
            WriteEvent(ID_DeleteDirectoryFailedWarning, action, path, message, directoryEntriesLeftInDirectory);
        }

        [Event(ID_DeleteDirectoryFailedError, Message = "{0}: Delete of \"{1}\" failed ({2})", Level = EventLevel.Error)]
        public void DeleteDirectoryFailedError(string action, string path, string message, string directoryEntriesLeftInDirectory)
        {
            WriteEvent(ID_DeleteDirectoryFailedError, action, path, message, directoryEntriesLeftInDirectory);
        }

        /// <summary>
        /// Four strings match no typed WriteEvent overload, so this and the other copy and move
        /// events go through the params object array form.
        /// </summary>
        [Event(ID_CopyFileFailedWarning, Message = "{0}: Copy attempt of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Warning)]
        public void CopyFileFailedWarning(string action, string source, string destination, string message)
        {
            WriteEvent(ID_CopyFileFailedWarning, action, source, destination, message);
        }

        /// <summary>
        /// action fills {0}, source {1}, destination {2} and message {3}.
        /// </summary>
        [Event(ID_CopyFileFailedError, Message = "{0}: Copy of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Error)]
        public void CopyFileFailedError(string action, string source, string destination, string message)
        {
            WriteEvent(ID_CopyFileFailedError, action, source, destination, message);
        }

        [Event(ID_CopyDirectoryFailedWarning, Message = "{0}: Copy attempt of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Warning)]
        public void CopyDirectoryFailedWarning(string action, string source, string destination, string message)
        {
            WriteEvent(ID_CopyDirectoryFailedWarning, action, source, destination, message);
        }

        [Event(ID_CopyDirectoryFailedError, Message = "{0}: Copy of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Error)]
        public void CopyDirectoryFailedError(string action, string source, string destination, string message)
        {
            WriteEvent(ID_CopyDirectoryFailedError, action, source, destination, message);
        }

        /// <summary>
        /// Move events follow the same attempt and final wording split as the copy events, for
        /// files here and for directories below.
        /// </summary>
        [Event(ID_MoveFileFailedWarning, Message = "{0}: Move attempt of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Warning)]
        public void MoveFileFailedWarning(string action, string source, string destination, string message)
        {
            WriteEvent(ID_MoveFileFailedWarning, action, source, destination, message);
        }

        [Event(ID_MoveFileFailedError, Message = "{0}: Move of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Error)]
        public void MoveFileFailedError(string action, string source, string destination, string message)
        {
            WriteEvent(ID_MoveFileFailedError, action, source, destination, message);
        }

        [Event(ID_MoveDirectoryFailedWarning, Message = "{0}: Move attempt of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Warning)]
        public void MoveDirectoryFailedWarning(string action, string source, string destination, string message)
        {
            WriteEvent(ID_MoveDirectoryFailedWarning, action, source, destination, message);
        }

        [Event(ID_MoveDirectoryFailedError, Message = "{0}: Move of \"{1}\" to \"{2}\" failed ({3})", Level = EventLevel.Error)]
        public void MoveDirectoryFailedError(string action, string source, string destination, string message)
        {
            WriteEvent(ID_MoveDirectoryFailedError, action, source, destination, message);
        }

        /// <summary>
        /// Single Error-level event for directory creation; it has ID 1022, the last of the file
        /// system helper constants.
        /// </summary>
        [Event(ID_CreateDirectoryFailed, Message = "{0}: Creation of \"{1}\" directory failed ({2})", Level = EventLevel.Error)]
        public void CreateDirectoryFailed(string action, string path, string message)
        {
            WriteEvent(ID_CreateDirectoryFailed, action, path, message);
        }

        #endregion
    }
}
