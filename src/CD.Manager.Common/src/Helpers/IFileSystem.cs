using System;

namespace Eldatix.CD.Manager.Common.Helpers
{
    public interface IFileSystem
    {
        string GetTempDirectory();

        bool ExistsFile(string path);

        bool ExistsDirectory(string path);

        string GetRelativePath(string pathToMakeRelative, string baseDirectoryPath);

        void CreateDirectory(string path, bool throwIfExists);

        void CopyFile(string source, string destination, bool overwriteIfExists);

        void CopyDirectory(string source, string destination, bool overwriteIfExists);

        void MoveFile(string source, string destination, bool overwriteIfExists);

        void MoveDirectory(string source, string destination, bool overwriteIfExists);

        void MoveDirectory(string source, string destination, Func<string, bool> fileFilter, bool overwriteIfExists);

        void MoveDirectoryContents(string source, string destination, bool overwriteIfExists);

        void RollbackDirectory(string backupDirectory, string destinationDirectory);

        void DeleteFile(string path);

        void DeleteDirectory(string path);

        void DeleteDirectory(string path, Func<string, bool> fileFilter);

        void EnsureDirectoryExists(string path, bool cleanUp);

        void CleanUpDirectory(string path);

        void DeleteEmptyDirectories(string path);

        void CleanUpTempDirectories();

        string GetShortPath(string path);

        string GetLongPath(string path);
    }
}
