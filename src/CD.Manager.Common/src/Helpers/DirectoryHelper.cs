/*
 * Exposes file and directory operations as static methods that each forward to one shared file
 * system instance. The instance is created once in the static constructor, so every call in the
 * process goes through the same object and no setup call is needed first. The methods add no logic
 * of their own apart from fixed arguments chosen here, so behavior on missing paths or failures is
 * whatever the file system object does.
 */
using System;

namespace Eldatix.CD.Manager.Common.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Shared by all static methods; readonly, so it cannot be replaced once the class is
        /// initialized.
        /// </summary>
        private static readonly IFileSystem _fileSystem;

        static DirectoryHelper()
        {
            _fileSystem = new FileSystem();
        }

        public static string GetTempDirectory()
        {
            return _fileSystem.GetTempDirectory();
        }

        public static string GetShortPath(string path)
        {
            return _fileSystem.GetShortPath(path);
        }

        public static string GetLongPath(string path)
        {
            return _fileSystem.GetLongPath(path);
        }

        public static void EnsureDirectoryExists(string path, bool cleanUp = false)
        {
            _fileSystem.EnsureDirectoryExists(path, cleanUp);
        }

        public static void CopyDirectory(string sourceDirName, string destDirName)
        {
            // Always passes false as the third argument, so callers of this wrapper cannot choose
            // that option.
            _fileSystem.CopyDirectory(sourceDirName, destDirName, false);
        }

        public static void MoveFile(string sourceFileName, string destFileName, bool overwriteIfExists)
        {
            _fileSystem.MoveFile(sourceFileName, destFileName, overwriteIfExists);
        }

        public static void MoveDirectory(string sourceDirName, string destDirName, bool overwriteIfExists)
        {
            _fileSystem.MoveDirectory(sourceDirName, destDirName, overwriteIfExists);
        }

        public static void MoveDirectoryContents(string sourceDirName, string destDirName, bool overwriteIfExists)
        {
            _fileSystem.MoveDirectoryContents(sourceDirName, destDirName, overwriteIfExists);
        }

        public static void RollbackDirectory(string backupDirName, string destDirName)
        {
            _fileSystem.RollbackDirectory(backupDirName, destDirName);
        }

        public static void DeleteFile(string filename)
        {
            _fileSystem.DeleteFile(filename);
        }

        public static void CopyFile(string sourceFileName, string targetFileName, bool overwrite)
        {
            _fileSystem.CopyFile(sourceFileName, targetFileName, overwrite);
        }

        public static void DeleteDirectory(string path)
        {
            // A null filter is passed for the overload without a filter.
            _fileSystem.DeleteDirectory(path, null);
        }

        public static void DeleteDirectory(string path, Func<string, bool> fileFilter)
        {
            _fileSystem.DeleteDirectory(path, fileFilter);
        }

        public static void CleanUpDirectory(string path)
        {
            _fileSystem.CleanUpDirectory(path);
        }

        public static void RemoveEmptyDirectories(string path)
        {
            // Forwards to DeleteEmptyDirectories; the public name differs from the underlying
            // method.
            _fileSystem.DeleteEmptyDirectories(path);
        }

        public static void CleanUpTempDirectories()
        {
            _fileSystem.CleanUpTempDirectories();
        }
    }
}
