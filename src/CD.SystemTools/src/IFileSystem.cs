/*
 * Declares internal file-system operations: existence checks for files and directories, creating
 * and deleting them, and getting temporary directory and file paths.
 */
namespace Eldatix.CD.SystemTools
{
    internal interface IFileSystem
    {
        bool ExistsDirectory(string path);
        bool ExistsFile(string path);
        bool EnsureDirectory(string path);
        void CreateDirectory(string path);
        bool DeleteDirectory(string path);
        bool DeleteFile(string path);
        string GetTempDirectory();
        string GetTempDirectory(string parentDirectory);
        string GetTempFile(string directory, string ext);
    }
}
