/*
 * Implements IFileSystem over System.IO by routing each interface call to a Safe* wrapper, which
 * fixes the throw and log flags and hands them to a Physically* worker. The workers first run a
 * shared set of Check* helpers, which throw, log, delete an existing target or create a missing
 * directory depending on those flags. They then walk directory trees, moving or deleting files one
 * at a time so that a filter can keep some files in place. Deletes go through a retry helper.
 * Failures are logged to CommonEventSource and wrapped in an IOException that names the action.
 * Fixed data folders come from PlatformFoldersHelper.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Eldatix.CD.Manager.Common.Logging;

namespace Eldatix.CD.Manager.Common.Helpers
{
    /// <summary>
    /// Holds no instance state. The only shared state is the static counter for temporary delete
    /// folders, so every instance draws folder names from the same sequence.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Serializes access to _tempDirectoryIndex so that concurrent callers never read and
        /// advance it at the same time.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Per-process counter that starts at 0 and only grows. Its next value, encoded, names the
        /// next candidate temporary delete folder.
        /// </summary>
        private static int _tempDirectoryIndex;

        /// <summary>
        /// Windows API that returns the short 8.3 form of an existing path. CharSet.Auto selects
        /// the wide-character entry point on Windows NT-based systems.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetShortPathName(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            string path,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            System.Text.StringBuilder shortPath,
            int shortPathLength);


        /// <summary>
        /// Counterpart of GetShortPathName: expands short path components back to their long names.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetLongPathName(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            string path,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            System.Text.StringBuilder longPath,
            int longPathLength);

        /// <summary>
        /// Hands out the SafeDeleteTemp folder, which is the same folder CleanUpTempDirectories
        /// removes wholesale, so anything placed there may vanish at the next cleanup.
        /// </summary>
        string IFileSystem.GetTempDirectory() => GetTempDirectoryForSafeDelete();
        bool IFileSystem.ExistsFile(string path) =>
            PhysicallyExistsFile(path);
        bool IFileSystem.ExistsDirectory(string path) =>
            PhysicallyExistsDirectory(path);
        string IFileSystem.GetRelativePath(string pathToMakeRelative, string baseDirectoryPath) =>
            CreateRelativePath(pathToMakeRelative, baseDirectoryPath);
        void IFileSystem.CreateDirectory(string path, bool throwIfExists) =>
            SafeCreateDirectory(path, throwIfExists);
        void IFileSystem.CopyFile(string source, string destination, bool overwriteIfExists) =>
            SafeCopyFile(source, destination, overwriteIfExists);
        void IFileSystem.CopyDirectory(string source, string destination, bool overwriteIfExists) =>
            SafeCopyDirectory(source, destination, overwriteIfExists);
        void IFileSystem.MoveFile(string source, string destination, bool overwriteIfExists) =>
            SafeMoveFile(source, destination, overwriteIfExists);
        /// <summary>
        /// Both MoveDirectory forms remove the source once everything has moved (keepDirectory
        /// false). MoveDirectoryContents passes true, which leaves the emptied source in place and,
        /// when overwriting, clears an existing destination instead of removing it.
        /// </summary>
        void IFileSystem.MoveDirectory(string source, string destination, bool overwriteIfExists) =>
            SafeMoveDirectory(source, destination, null, overwriteIfExists, false);
        /// <summary>
        /// fileFilter returns false for files that should stay in the source. Any such file also
        /// stops the source directory from being removed.
        /// </summary>
        void IFileSystem.MoveDirectory(string source, string destination, Func<string, bool> fileFilter, bool overwriteIfExists) =>
            SafeMoveDirectory(source, destination, fileFilter, overwriteIfExists, false);
        void IFileSystem.MoveDirectoryContents(string source, string destination, bool overwriteIfExists) =>
            SafeMoveDirectory(source, destination, null, overwriteIfExists, true);
        void IFileSystem.DeleteFile(string path) =>
            SafeDeleteFile(path);
        /// <summary>
        /// Removes the whole tree and throws IOException on failure. A missing directory is ignored
        /// without a log entry.
        /// </summary>
        void IFileSystem.DeleteDirectory(string path) =>
            SafeDeleteDirectory(path, null, false);
        /// <summary>
        /// Files for which fileFilter returns false survive, together with every directory on their
        /// path.
        /// </summary>
        void IFileSystem.DeleteDirectory(string path, Func<string, bool> fileFilter) =>
            SafeDeleteDirectory(path, fileFilter, false);
        private static string GetInstallRootDirectory() =>
            PlatformFoldersHelper.GetDataFolder(PlatformFolders.InstallRoot);

        /// <summary>
        /// Leaves an existing directory in place, emptying it first when cleanUp is set. A missing
        /// directory is created together with any missing parents.
        /// </summary>
        void IFileSystem.EnsureDirectoryExists(string path, bool cleanUp)
        {
            if (PhysicallyExistsDirectory(path))
            {
                if (cleanUp)
                {
                    SafeDeleteDirectory(path, null, true);
                }
            }
            else
            {
                SafeCreateDirectory(path, true);
            }
        }
        /// <summary>
        /// Deletes everything inside path but keeps path itself. Subdirectories are removed
        /// entirely.
        /// </summary>
        void IFileSystem.CleanUpDirectory(string path) => SafeDeleteDirectory(path, null, true);

        /// <summary>
        /// Removes empty directories bottom-up, including path itself if it ends up empty, and
        /// throws on the first failure.
        /// </summary>
        void IFileSystem.DeleteEmptyDirectories(string path) =>
            PhysicallyDeleteEmptyDirectories("DeleteEmptyDirectories", path, true);
        /// <summary>
        /// Best-effort cleanup of three cache folders. Missing folders are skipped without a log
        /// entry, and failures are logged as warnings instead of thrown, so one failing folder does
        /// not stop the others.
        /// </summary>
        void IFileSystem.CleanUpTempDirectories()
        {
            const string action = "CleanUpTemp";
            PhysicallyDeleteDirectory(action, GetTempDirectoryForSafeDelete(), false, false, null);
            PhysicallyDeleteDirectory(action, GetManagerSelfUpdateCache(), false, false, null);
            PhysicallyDeleteDirectory(action, GetModifySourceCache(), false, false, null);
        }

        private static string GetTempDirectoryForSafeDelete() =>
            PlatformFoldersHelper.GetDataFolder(PlatformFolders.SafeDeleteTemp);
        private static string GetManagerSelfUpdateCache() =>
            PlatformFoldersHelper.GetDataFolder(PlatformFolders.SelfUpdateCache);
        private static string GetModifySourceCache() =>
            PlatformFoldersHelper.GetDataFolder(PlatformFolders.ModifySourceCache);
        private static string GetInstallationSourceCache() =>
            PlatformFoldersHelper.GetDataFolder(PlatformFolders.InstallationSourceCache);
        /// <summary>
        /// When throwIfExists is false, an existing directory only produces a warning and nothing
        /// is created.
        /// </summary>
        private static void SafeCreateDirectory(string path, bool throwIfExists)
        {
            PhysicallyCreateDirectory("CreateDirectory", path, throwIfExists, true, true);
        }
        /// <summary>
        /// Logs at error level and rethrows, on top of the worker's own warning, so one failure
        /// leaves both entries. An existing destination throws unless overwriteIfExists deletes it
        /// first.
        /// </summary>
        private static void SafeCopyDirectory(string source, string destination, bool overwriteIfExists)
        {
            const string action = "CopyDirectory";

            try
            {
                PhysicallyCopyDirectory(action, source, destination, true, overwriteIfExists, true, true);
            }
            catch (Exception e)
            {
                CommonEventSource.Log.CopyDirectoryFailedError(action, source, destination, e.Message);
                throw;
            }
        }
        /// <summary>
        /// Same pattern for a single file: when overwriteIfExists is set, the destination is
        /// deleted first; otherwise an existing destination throws.
        /// </summary>
        private static void SafeCopyFile(string source, string destination, bool overwriteIfExists)
        {
            const string action = "CopyFile";

            try
            {
                PhysicallyCopyFile(action, source, destination, true, overwriteIfExists, true, true);
            }
            catch (Exception e)
            {
                CommonEventSource.Log.CopyFileFailedError(action, source, destination, e.Message);
                throw;
            }
        }
        /// <summary>
        /// keepDirectory has two effects below: it keeps the source directory after its contents
        /// move out, and it keeps the destination directory when overwriting only clears its
        /// contents.
        /// </summary>
        private static void SafeMoveDirectory(string source, string destination, Func<string, bool> fileFilter, bool overwriteIfExists, bool keepDirectory)
        {
            const string action = "MoveDirectory";

            try
            {
                PhysicallyMoveDirectory(action, source, destination, fileFilter, keepDirectory, true, true, true, overwriteIfExists, true, true);
            }
            catch (Exception e)
            {
                CommonEventSource.Log.MoveDirectoryFailedError(action, source, destination, e.Message);
                throw;
            }
        }
        /// <summary>
        /// The source must exist, or FileNotFoundException is thrown. Missing parent directories of
        /// the destination are created.
        /// </summary>
        private static void SafeMoveFile(string source, string destination, bool overwriteIfExists)
        {
            const string action = "MoveFile";

            try
            {
                PhysicallyMoveFile(action, source, destination, true, true, true, overwriteIfExists, true, true);
            }
            catch (Exception e)
            {
                CommonEventSource.Log.MoveFileFailedError(action, source, destination, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Case-insensitive prefix test of path against the SafeDeleteTemp folder path.
        /// </summary>
        private static bool IsInSafeDeleteDir(string path)
        {
            var safeDeleteDirectory = GetTempDirectoryForSafeDelete();
            return path.StartsWith(safeDeleteDirectory, StringComparison.InvariantCultureIgnoreCase);
        }

        private static void SafeDeleteDirectory(string path, Func<string, bool> fileFilter, bool keepDirectory) =>
            PhysicallyDeleteDirectory("DeleteDirectory", path, true, false, fileFilter, keepDirectory);
        private static void SafeDeleteFile(string path) =>
            PhysicallyDeleteFile("DeleteFile", path, true, false);

        /// <summary>
        /// Builds a path inside a fresh temporary delete directory that keeps the last segment of
        /// path, so a path ending in data maps to that directory plus data. The fresh directory
        /// itself is returned through tempDeleteDirectory.
        /// </summary>
        private static string GetDestinationPathForSafeDelete(string path, out string tempDeleteDirectory)
        {
            var uniqueTempDeleteDirectory = GetUniqueTempDeleteDirectory();
            var fileOrDirectoryName = Path.GetFileName(path);
            tempDeleteDirectory = uniqueTempDeleteDirectory;
            return Path.Combine(uniqueTempDeleteDirectory, fileOrDirectoryName);
        }
        /// <summary>
        /// Returns the first folder under SafeDeleteTemp whose name is the base-36 encoding of the
        /// counter and that does not exist yet. The counter advances on each probe, so skipped
        /// names are never tried again. The folder is not created here.
        /// </summary>
        private static string GetUniqueTempDeleteDirectory()
        {
            lock (_lock)
            {
                string tempDeleteDirectory = null;
                do
                {
                    var encoded = Encode(_tempDirectoryIndex++, "0123456789abcdefghijklmnopqrstuvwxyz".ToCharArray());
                    tempDeleteDirectory = Path.Combine(GetTempDirectoryForSafeDelete(), encoded);
                }
                while (Directory.Exists(tempDeleteDirectory));

                return tempDeleteDirectory;
            }
        }

        /// <summary>
        /// Writes value in the base given by the length of baseChars, prepending one digit per
        /// round, least significant first. With the 36 characters used above, 37 gives 37 % 36 = 1,
        /// then 1 % 36 = 1, so "11". Zero yields "0" because the loop body runs at least once.
        /// </summary>
        private static string Encode(long value, char[] baseChars)
        {
            var result = string.Empty;
            var targetBase = baseChars.Length;
            do
            {
                result = baseChars[value % targetBase] + result;
                value /= targetBase;
            }
            while (value > 0);

            return result;
        }

        /// <summary>
        /// Computes the relative path through Uri, so both paths must be absolute. The trailing
        /// separator is needed because Uri treats a last segment without one as a file. For
        /// example, base C:\a becomes C:\a\, and C:\a\b\c.txt then yields b/c.txt, which becomes
        /// b\c.txt. UnescapeDataString turns escapes such as %20 back into spaces.
        /// </summary>
        private static string CreateRelativePath(string pathToMakeRelative, string baseDirectoryPath)
        {
            var pathToMakeRelativeUri = new System.Uri(pathToMakeRelative);

            if (!baseDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectoryPath += Path.DirectorySeparatorChar;
            }

            var baseDirectoryUri = new System.Uri(baseDirectoryPath);
            return System.Uri.UnescapeDataString(baseDirectoryUri.MakeRelativeUri(pathToMakeRelativeUri).ToString().Replace('/', System.IO.Path.DirectorySeparatorChar));
        }

        private static bool PhysicallyExistsFile(string path) =>
            File.Exists(path);
        private static bool PhysicallyExistsDirectory(string path) =>
            Directory.Exists(path);

        /// <summary>
        /// Returns true only when it created the directory. An existing directory throws if
        /// throwIfExists is set; otherwise it logs a warning if logIfExists is set and returns
        /// false. That log entry uses this method's own name rather than action. Creation errors
        /// are wrapped in IOException.
        /// </summary>
        private static bool PhysicallyCreateDirectory(string action, string path, bool throwIfExists, bool logIfExists, bool logError)
        {
            if (!CheckDirectoryDoesNotExist(MethodBase.GetCurrentMethod().Name, path, false, throwIfExists, logIfExists))
            {
                return false;
            }

            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                if (logError)
                {
                    CommonEventSource.Log.CreateDirectoryFailed(action, path, e.Message);
                }
                throw new IOException(action + ": Failed to create '" + path + "' directory", e);
            }
        }

        /// <summary>
        /// Post-order walk: children are handled first, so a parent emptied by their removal is
        /// then seen as empty. For a\b, where b is empty and a holds only b, b goes first and then
        /// a. A directory holding any file is kept, along with its ancestors.
        /// </summary>
        private static void PhysicallyDeleteEmptyDirectories(string action, string path, bool throwOnError)
        {
            try
            {
                var method = MethodBase.GetCurrentMethod().Name;
                foreach (var subDirectory in GetSubDirectories(method, path))
                {
                    PhysicallyDeleteEmptyDirectories(action, subDirectory, throwOnError);
                }
                // Lists the entries again after the recursion, because subdirectories may just
                // have been removed.
                if (!GetDirectoryEntries(method, path, true).Any())
                {
                    DeleteDirectoryUsingRetryPolicy(path);
                }
            }
            catch (Exception e)
            {
                // With throwOnError, each recursion level wraps the inner exception again.
                // Otherwise the warning lists what is left in the directory, and the walk carries
                // on with the sibling directories.
                if (throwOnError)
                {
                    throw new IOException(action + ": Failed to delete empty '" + path + "' directory", e);
                }
                var stuck = GetDirectoryEntriesForLog(MethodBase.GetCurrentMethod().Name, path);
                CommonEventSource.Log.DeleteDirectoryFailedWarning(action, path, e.Message, stuck);
            }
        }

        /// <summary>
        /// Copies recursively and creates destination folders on demand: each destination directory
        /// comes into being when a copy inside it creates its parent. At this level, a missing
        /// source throws DirectoryNotFoundException before the try block, so it is not wrapped.
        /// </summary>
        private static void PhysicallyCopyDirectory(string action, string sourceDirectory, string destinationDirectory, bool throwIfExists, bool overwriteIfExists, bool logIfExists, bool logError)
        {
            if (!CheckDirectoryExists(action, sourceDirectory, true, true, false, true))
            {
                return;
            }

            try
            {
                var method = MethodBase.GetCurrentMethod().Name;
                // The result is ignored. With overwriteIfExists, an existing destination tree is
                // deleted first. Otherwise an existing destination either throws or is merged
                // into, depending on throwIfExists.
                CheckDirectoryDoesNotExist(method, destinationDirectory, overwriteIfExists, throwIfExists, logIfExists);
                CheckParentDirectory(method, destinationDirectory, true, true);

                foreach (var source in GetFiles(action, sourceDirectory))
                {
                    var fileName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, fileName);
                    PhysicallyCopyFile(action, source, destination, throwIfExists, overwriteIfExists, logIfExists, logError);
                }
                foreach (var source in GetSubDirectories(action, sourceDirectory))
                {
                    var directoryName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, directoryName);
                    PhysicallyCopyDirectory(action, source, destination, throwIfExists, overwriteIfExists, logIfExists, logError);
                }
            }
            catch (Exception e)
            {
                // Every recursion level catches and rewraps, so a deep failure surfaces as nested
                // IOExceptions, with one warning per level when logError is set.
                if (logError)
                {
                    CommonEventSource.Log.CopyDirectoryFailedWarning(action, sourceDirectory, destinationDirectory, e.Message);
                }
                throw new IOException($"{action}: Failed to copy '{sourceDirectory}' directory to '{destinationDirectory}'", e);
            }
        }

        /// <summary>
        /// File.Copy is called without overwrite, so an existing destination must be deleted first
        /// by CheckFileDoesNotExist, or the copy fails.
        /// </summary>
        private static void PhysicallyCopyFile(string action, string sourceFile, string destinationFile, bool throwIfExists, bool overwriteIfExists, bool logIfExists, bool logError)
        {
            if (!CheckFileExists(action, sourceFile, true, true))
            {
                return;
            }

            try
            {
                var method = MethodBase.GetCurrentMethod().Name;
                CheckFileDoesNotExist(method, destinationFile, overwriteIfExists, throwIfExists, logIfExists);
                CheckParentDirectory(method, destinationFile, true, true);
                File.Copy(sourceFile, destinationFile);
            }
            catch (Exception e)
            {
                if (logError)
                {
                    CommonEventSource.Log.CopyFileFailedWarning(action, sourceFile, destinationFile, e.Message);
                }
                throw new IOException($"{action}: Failed to copy '{sourceFile}' file to '{destinationFile}'", e);
            }
        }

        /// <summary>
        /// Moves file by file instead of renaming the directory, so that fileFilter can leave files
        /// behind. Returns true when the source was missing (and that did not throw) or was fully
        /// emptied. Returns false when a filtered file stayed, which also keeps every directory
        /// above it.
        /// </summary>
        private static bool PhysicallyMoveDirectory(string action, string sourceDirectory, string destinationDirectory, Func<string, bool> fileFilter, bool keepDirectory, bool throwIfSourceNotFound, bool logIfSourceNotFound, bool throwIfExists, bool overwriteIfExists, bool logIfExists, bool logError)
        {
            if (!CheckDirectoryExists(action, sourceDirectory, throwIfSourceNotFound, logIfSourceNotFound, false, true))
            {
                return true;
            }

            string tempDirectory = null;
            try
            {
                var method = MethodBase.GetCurrentMethod().Name;
                // When overwriting, clears or removes an existing destination; otherwise throws or
                // logs according to the flags. The result is ignored, and the next call creates
                // the destination if it is now missing.
                CheckDirectoryDoesNotExist(method, destinationDirectory, overwriteIfExists, throwIfExists, logIfExists, true, keepDirectory);
                CheckDirectoryExists(method, destinationDirectory, false, false, true, true);

                var filterFilesOut = false;
                foreach (var source in GetFiles(action, sourceDirectory))
                {
                    // A false result from fileFilter keeps the file in the source and marks this
                    // directory as not fully moved.
                    if (fileFilter != null && !fileFilter(source))
                    {
                        filterFilesOut = true;
                        continue;
                    }
                    var fileName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, fileName);
                    // Inner moves never overwrite. Any clearing of the destination happened once,
                    // at the top level, in CheckDirectoryDoesNotExist.
                    PhysicallyMoveFile(action, source, destination, true, true, false, false, logIfExists, logError);
                }
                foreach (var source in GetSubDirectories(action, sourceDirectory))
                {
                    var directoryName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, directoryName);
                    // Subdirectories are always moved whole (keepDirectory false). A false result
                    // means filtered files stayed inside them, so this source cannot be deleted
                    // either.
                    if (!PhysicallyMoveDirectory(action, source, destination, fileFilter, false, true, true, false, false, logIfExists, logError))
                    {
                        filterFilesOut = true;
                    }
                }

                // The source is deleted recursively, with retries, only when nothing was left
                // behind and the caller does not keep it.
                if (!filterFilesOut && !keepDirectory)
                {
                    DeleteMovedDirectoryUsingRetryPolicy(sourceDirectory, destinationDirectory);
                }

                return !filterFilesOut;
            }
            catch (Exception e)
            {
                if (logError)
                {
                    CommonEventSource.Log.MoveDirectoryFailedWarning(action, sourceDirectory, destinationDirectory, e.Message);
                }
                throw new IOException($"{action}: Failed to move '{sourceDirectory}' directory to '{destinationDirectory}'", e);
            }
            finally
            {
                if (tempDirectory != null)
                {
                    PhysicallyDeleteDirectory(action, tempDirectory, false, false, fileFilter);
                }
            }
        }

        /// <summary>
        /// Treats two files as the same when their length, creation time and last write time (UTC)
        /// all match. The file contents are not read.
        /// </summary>
        private static bool AreFilesSame(string path1, string path2)
        {
            var file1 = new FileInfo(path1);
            var file2 = new FileInfo(path2);
            if (file1.Length != file2.Length)
            {
                return false;
            }

            if (file1.CreationTimeUtc != file2.CreationTimeUtc)
            {
                return false;
            }

            if (file1.LastWriteTimeUtc != file2.LastWriteTimeUtc)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores destinationDirectory from a backup tree. An existing destination is emptied but
        /// kept, and a missing one is created. Each backup file is then moved back unless an
        /// identical file is already there, and subdirectories are restored by recursion. Files
        /// that are moved back leave the backup; skipped files and the backup directories remain. A
        /// missing backup throws DirectoryNotFoundException without a log entry.
        /// </summary>
        public void RollbackDirectory(string backupDirectory, string destinationDirectory)
        {
            var action = MethodBase.GetCurrentMethod().Name;

            if (!CheckDirectoryExists(action, backupDirectory, true, false, false, true))
            {
                return;
            }

            try
            {
                if (PhysicallyExistsDirectory(destinationDirectory))
                {
                    // Emptying here does not throw (throwOnError is false). Files it could not
                    // remove stay in place and are compared below.
                    PhysicallyDeleteDirectory(action, destinationDirectory, false, false, null, true);
                }
                else
                {
                    PhysicallyCreateDirectory(action, destinationDirectory, false, false, true);
                }

                foreach (var source in GetFiles(action, backupDirectory))
                {
                    var fileName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, fileName);

                    // AreFilesSame is reached only when the destination exists, because
                    // FileInfo.Length throws for a missing file.
                    if (!File.Exists(destination)  ||  !AreFilesSame(source, destination))
                    { 
                        PhysicallyMoveFile(action, source, destination, true, true, false, false, true, true);
                    }
                }
                foreach (var source in GetSubDirectories(action, backupDirectory))
                {
                    var directoryName = Path.GetFileName(source);
                    var destination = Path.Combine(destinationDirectory, directoryName);

                    RollbackDirectory(source, destination);
                }
            }
            catch (Exception e)
            {
                // Logged and rewrapped at each recursion level, so a failure deep in the tree
                // yields nested IOExceptions that name RollbackDirectory.
                CommonEventSource.Log.MoveDirectoryFailedWarning(action, backupDirectory, destinationDirectory, e.Message);
                throw new IOException($"{action}: Failed to move '{backupDirectory}' directory to '{destinationDirectory}'", e);
            }
        }

        /// <summary>
        /// Deletes the emptied source tree recursively, with up to three attempts two seconds
        /// apart. Every exception counts as transient, each failed attempt is logged as a
        /// MoveDirectory warning, and the last failure is rethrown.
        /// </summary>
        private static void DeleteMovedDirectoryUsingRetryPolicy(string sourceDirectory, string destinationDirectory)
        {
            DoWithRetry(
                () =>
                {
                    Directory.Delete(sourceDirectory, true);
                    return true;
                },
                TimeSpan.FromSeconds(2), 2,
                ex => true,
                (ex, i, count) => CommonEventSource.Log.MoveDirectoryFailedWarning("MoveDirectory", sourceDirectory, destinationDirectory,$"Failed to delete moved directory ({ex.Message}) - retry: {i}/{count}"));
        }

        private static void DeleteDirectoryUsingRetryPolicy(string sourceDirectory, string destinationDirectory)
        {
            DoWithRetry(
                () =>
                {
                    Directory.Delete(sourceDirectory, true);
                    return true;
                },
                TimeSpan.FromSeconds(2), 2,
                ex => true,
                (ex, i, count) => CommonEventSource.Log.DeleteDirectoryFailedWarning("DeleteDirectory", sourceDirectory, $"Failed to delete directory ({ex.Message}) - retry: {i}/{count}", string.Empty));
        }

        /// <summary>
        /// Recursive Directory.Delete under the same retry policy (three attempts, two seconds
        /// apart). Each failed attempt is logged with the action label MoveDirectory.
        /// </summary>
        private static void DeleteDirectoryUsingRetryPolicy(string sourceDirectory)
        {
            DoWithRetry(
                () =>
                {
                    Directory.Delete(sourceDirectory, true);
                    return true;
                },
                TimeSpan.FromSeconds(2), 2,
                ex => true,
                (ex, i, count) => CommonEventSource.Log.DeleteDirectoryFailedWarning("MoveDirectory", sourceDirectory, $"Failed to delete moved directory ({ex.Message}) - retry: {i}/{count}", string.Empty));
        }

        /// <summary>
        /// Deletes a single file under the same retry policy. File.Delete does not fail for a
        /// missing file, so the retries cover errors such as a locked or protected file.
        /// </summary>
        private static void DeleteFileUsingRetryPolicy(string filename)
        {
            DoWithRetry(
                () =>
                {
                    File.Delete(filename);
                    return true;
                },
                TimeSpan.FromSeconds(2), 2,
                ex => true,
                (ex, i, count) => CommonEventSource.Log.DeleteFileFailedWarning("DeleteFile", filename, $"Failed to delete moved directory ({ex.Message}) - retry: {i}/{count}"));
        }

        /// <summary>
        /// Calls action up to retryCount + 1 times, waiting retryInterval before every attempt
        /// after the first. With retryCount 2, the attempts are i = 0, 1 and 2: three calls and two
        /// waits, each failure logged as (e, i, 2), and the failure at i = 2 rethrown. Exceptions
        /// that isTransientException rejects propagate at once.
        /// </summary>
        private static T DoWithRetry<T>(
            Func<T> action,
            TimeSpan retryInterval,
            int retryCount,
            Func<Exception, bool> isTransientException,
            Action<Exception, int, int> logFailedAttempt)
        {
            for (var i = 0; i <= retryCount; ++i)
            {
                try
                {
                    if (i > 0)
                    {
                        // Blocks the calling thread for the interval, because the whole method is
                        // synchronous.
                        Task.Delay(retryInterval).Wait();
                    }
                    return action();
                }
                catch (Exception e) when (isTransientException(e))
                {
                    logFailedAttempt(e, i, retryCount);
                    if (i >= retryCount)
                    {
                        throw;
                    }
                }
            }

            // Reached only when retryCount is negative, because otherwise the loop either returns
            // or rethrows.
            throw new Exception();
        }

        /// <summary>
        /// A missing source either returns quietly or throws FileNotFoundException outside the try
        /// block, depending on throwIfSourceNotFound. Missing destination parents are created, and
        /// File.Move runs without overwrite.
        /// </summary>
        private static void PhysicallyMoveFile(string action, string sourceFile, string destinationFile, bool throwIfSourceNotFound, bool logIfSourceNotFound, bool throwIfExists, bool overwriteIfExists, bool logIfExists, bool logError)
        {
            if (!CheckFileExists(action, sourceFile, throwIfSourceNotFound, logIfSourceNotFound))
            {
                return;
            }

            try
            {
                var method = MethodBase.GetCurrentMethod().Name;
                CheckFileDoesNotExist(method, destinationFile, overwriteIfExists, throwIfExists, logIfExists);
                CheckParentDirectory(method, destinationFile, true, true);
                File.Move(sourceFile, destinationFile);
            }
            catch (Exception e)
            {
                if (logError)
                {
                    CommonEventSource.Log.MoveFileFailedWarning(action, sourceFile, destinationFile, e.Message);
                }
                throw new IOException($"{action}: Failed to move '{sourceFile}' file to '{destinationFile}'", e);
            }
        }

        /// <summary>
        /// Deletes depth-first: subdirectories, then files, then the directory itself. Returns true
        /// when the directory was missing, was fully removed, or was kept only because of
        /// keepDirectory. Returns false when a filtered file stayed or when an error was logged
        /// instead of thrown.
        /// </summary>
        private static bool PhysicallyDeleteDirectory(string action, string path, bool throwOnError, bool logIfNotFound, Func<string, bool> fileFilter, bool keepDirectory = false)
        {
            // When not-found logging is requested, the entry uses this method's name rather than
            // action.
            if (!CheckDirectoryExists(MethodBase.GetCurrentMethod().Name, path, false, logIfNotFound, false, true))
            {
                return true;
            }

            var filterFilesOut = false;
            try
            {
                // Nested calls never receive keepDirectory, so subdirectories are removed even
                // when the top directory is kept.
                foreach (var subDirectory in GetSubDirectories(MethodBase.GetCurrentMethod().Name, path))
                {
                    if (!PhysicallyDeleteDirectory(action, subDirectory, throwOnError, logIfNotFound, fileFilter))
                    {
                        filterFilesOut = true;
                    }
                }
                foreach (var file in GetFiles(MethodBase.GetCurrentMethod().Name, path))
                {
                    // Files for which fileFilter returns false are left in place. So is this
                    // directory and every ancestor, because the false result propagates up through
                    // the return values.
                    if (fileFilter != null && !fileFilter(file))
                    {
                        filterFilesOut = true;
                        continue;
                    }
                    PhysicallyDeleteFile(action, file, throwOnError, logIfNotFound);
                }
                if (!filterFilesOut && !keepDirectory)
                {
                    // Files were already deleted one by one above, with their read-only flags
                    // cleared, so this final recursive delete mainly removes the now-empty tree.
                    DeleteDirectoryUsingRetryPolicy(path);
                }
                return !filterFilesOut;
            }
            catch (Exception e)
            {
                if (throwOnError)
                {
                    throw new IOException($"{action}: Failed to delete '{path}' directory", e);
                }
                // The warning lists what remains in the directory, to show which entries blocked
                // the deletion.
                var stuck = GetDirectoryEntriesForLog( MethodBase.GetCurrentMethod().Name, path);
                CommonEventSource.Log.DeleteDirectoryFailedWarning(action, path, e.Message, stuck);
                return false;
            }
        }

        /// <summary>
        /// Clears the read-only flag first, because File.Delete rejects read-only files. Returns
        /// true for a missing file or a successful delete, and false when the failure is logged
        /// instead of thrown.
        /// </summary>
        private static bool PhysicallyDeleteFile(string action, string path, bool throwOnError, bool logIfNotFound)
        {
            var method = MethodBase.GetCurrentMethod().Name;
            if (!CheckFileExists(method, path, false, logIfNotFound))
            {
                return true;
            }

            RemoveReadOnlyAttribute(method, path);
            try
            {
                DeleteFileUsingRetryPolicy(path);
                return true;
            }
            catch (Exception e)
            {
                if (throwOnError)
                {
                    throw new IOException(action + ": Failed to delete '" + path + "' file", e);
                }
                CommonEventSource.Log.DeleteFileFailedWarning(action, path, e.Message);
                return false;
            }
        }

        /// <summary>
        /// XOR clears the flag, because HasFlag has just confirmed it is set. Failures are only
        /// logged, which leaves the later delete to fail and report the error.
        /// </summary>
        private static void RemoveReadOnlyAttribute(string action, string filename)
        {
            if (!PhysicallyExistsFile(filename))
            {
                return;
            }
            try
            {
                var fileAttribute = File.GetAttributes(filename);
                if (fileAttribute.HasFlag(FileAttributes.ReadOnly))
                {
                    File.SetAttributes(filename, fileAttribute ^ FileAttributes.ReadOnly);
                }
            }
            catch (Exception e)
            {
                CommonEventSource.Log.RemoveReadonlyAttributeFailedWarning(action, filename, e.Message);
            }
        }
        /// <summary>
        /// Ensures that the directory part of path exists, creating it along with any missing
        /// ancestors, or throws DirectoryNotFoundException when creation is not allowed. Returns
        /// that directory path.
        /// </summary>
        private static string CheckParentDirectory(string action, string path, bool createIfNotExists, bool logError)
        {
            var parentDirectory = Path.GetDirectoryName(path);
            if (!PhysicallyExistsDirectory(parentDirectory))
            {
                if (createIfNotExists)
                {
                    PhysicallyCreateDirectory(action, parentDirectory, true, true, logError);
                }
                else
                {
                    throw new DirectoryNotFoundException($"Directory '{parentDirectory}' not found");
                }
            }

            return parentDirectory;
        }

        /// <summary>
        /// Returns true only if path did not exist. An existing directory is deleted when
        /// overwriteIfExists is set (or only emptied when keepDirectory is set); otherwise it
        /// throws if throwIfExists is set, or else warns if logIfExists is set. In each of these
        /// cases the method returns false, even after deleting the directory.
        /// </summary>
        private static bool CheckDirectoryDoesNotExist(string action, string path, bool overwriteIfExists, bool throwIfExists, bool logIfExists, bool throwOnError = true, bool keepDirectory = false)
        {
            if (PhysicallyExistsDirectory(path))
            {
                if (overwriteIfExists)
                {
                    PhysicallyDeleteDirectory(action, path, throwOnError, true, null, keepDirectory);
                }
                else
                 if (throwIfExists)
                {
                    throw new IOException($"{action}: Directory '{path}' already exists");
                }
                else if (logIfExists)
                {
                    CommonEventSource.Log.DirectoryExistsWarning(action, path);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Same decision order for a file, but with no result: overwriting deletes the file and
        /// throws on failure; otherwise the method throws, or else warns. Callers continue after
        /// the warning case.
        /// </summary>
        private static void CheckFileDoesNotExist(string action, string path, bool overwriteIfExists, bool throwIfExists, bool logIfExists)
        {
            if (PhysicallyExistsFile(path))
            {
                if (overwriteIfExists)
                {
                    PhysicallyDeleteFile(action, path, true, true);
                }
                else
                 if (throwIfExists)
                {
                    throw new IOException($"{action}: Destination file '{path}' already exists");
                }
                else if (logIfExists)
                {
                    CommonEventSource.Log.FileExistsWarning(action, path);
                }
            }
        }

        /// <summary>
        /// Returns true only if path already existed. When it is missing, the method creates it,
        /// throws or warns, in that order of precedence, and still returns false after creating it.
        /// PhysicallyMoveDirectory relies on the create branch and ignores the result.
        /// </summary>
        private static bool CheckDirectoryExists(string action, string path, bool throwIfNotFound, bool logIfNotFound, bool createIfNotExists, bool logError)
        {
            if (!PhysicallyExistsDirectory(path))
            {
                if (createIfNotExists)
                {
                    PhysicallyCreateDirectory(action, path, true, true, logError);
                }
                else if (throwIfNotFound)
                {
                    throw new DirectoryNotFoundException($"Directory '{path}' not found");
                }
                else if (logIfNotFound)
                {
                    CommonEventSource.Log.DirectoryDoesNotExistWarning(action, path);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a missing file, unless throwIfNotFound turns that into
        /// FileNotFoundException. logIfNotFound adds a warning.
        /// </summary>
        private static bool CheckFileExists(string action, string path, bool throwIfNotFound, bool logIfNotFound)
        {
            if (!PhysicallyExistsFile(path))
            {
                if (throwIfNotFound)
                {
                    throw new FileNotFoundException($"File '{path}' not found");
                }
                else  if (logIfNotFound) {
                    CommonEventSource.Log.FileDoesNotExistWarning(action, path);
                }

                return false;
            }
            return true;
        }

        private static string[] GetFiles(string action, string path) =>
            GetDirectoryEntries(action, path, true, false, true);

        private static string[] GetSubDirectories(string action, string path) =>
            GetDirectoryEntries(action, path, false, true, true);

        private static string[] GetDirectoryEntries(string action, string path, bool logError) =>
            GetDirectoryEntries(action, path, true, true, logError);

        /// <summary>
        /// Lists direct children as full paths, filtered to files, directories or both. ToArray
        /// takes a snapshot, so callers can move or delete entries while iterating. A missing
        /// directory gives an empty array. Errors are logged when logError is set and then rethrown
        /// unchanged.
        /// </summary>
        private static string[] GetDirectoryEntries(string action, string path, bool files, bool directories, bool logError)
        {
            try
            {
                return PhysicallyExistsDirectory(path)
                    ? new DirectoryInfo(path)
                        .EnumerateFileSystemInfos()
                        .Where(x => (files && x is FileInfo)  ||  (directories && x is DirectoryInfo))
                        .Select(x => x.FullName)
                        .ToArray()
                    : new string[] { };
            }
            catch (Exception e)
            {
                if (logError)
                {
                    CommonEventSource.Log.GetDirectoryEntriesFailed(action, path, e.Message);
                }
                throw;
            }
        }

        /// <summary>
        /// Builds text for warning messages: the comma-separated full paths of the remaining
        /// entries, or the error text if listing fails. This keeps it from throwing inside a
        /// caller's catch block.
        /// </summary>
        private static string GetDirectoryEntriesForLog(string action, string path)
        {
            try
            {
                return string.Join(", ", GetDirectoryEntries(action, path, false));
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Buffer size, in characters, for the two path APIs below.
        /// </summary>
        const int MAX_PATH = 255;
        /// <summary>
        /// Asks Windows for the short 8.3 form of path and returns whatever the API placed in the
        /// MAX_PATH-character buffer.
        /// </summary>
        public string GetShortPath(string path)
        {
            var shortPath = new System.Text.StringBuilder(MAX_PATH);

            GetShortPathName(path, shortPath, MAX_PATH);

            return shortPath.ToString();
        }

        /// <summary>
        /// Expands short components of path to their long names, using the same fixed-size buffer.
        /// </summary>
        public string GetLongPath(string path)
        {
            var longPath = new System.Text.StringBuilder(MAX_PATH);

            GetLongPathName(path, longPath, MAX_PATH);

            return longPath.ToString();
        }
    }
}
