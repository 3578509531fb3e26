/*
 * Wraps static System.IO calls behind IFileSystem and exposes one shared instance as Default,
 * since the constructor is private. The check-then-act methods use their bool result to report
 * whether they changed anything. The temp helpers only compose unique GUID-based paths and create
 * nothing on disk.
 */
using System;
using System.IO;

namespace Eldatix.CD.SystemTools
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/microsoft.visualbasic.fileio.filesystem(v=vs.110).aspx
    /// </summary>
    internal sealed class FileSystem : IFileSystem
    {
        public static IFileSystem Default { get; }

        static FileSystem()
        {
            Default = new FileSystem();
        }

        private FileSystem()
        {
        }

        private IFileSystem This { get { return this; } }

        bool IFileSystem.ExistsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        bool IFileSystem.ExistsFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Returns true only when the directory was missing and has just been created. An existing
        /// directory gives false and is left untouched.
        /// </summary>
        bool IFileSystem.EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return true;
            }

            return false;
        }

        void IFileSystem.CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        bool IFileSystem.DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // The true argument makes the delete recursive, so the directory's files and
                // subdirectories are removed with it.
                Directory.Delete(path, true);
                return true;
            }

            return false;
        }

        bool IFileSystem.DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                return true;
            }

            return false;
        }

        string IFileSystem.GetTempDirectory()
        {
            return Path.GetTempPath();
        }

        string IFileSystem.GetTempDirectory(string parentDirectory)
        {
            // Only builds a unique path under parentDirectory; the directory itself is not created
            // here.
            return Path.Combine(parentDirectory, Guid.NewGuid().ToString());
        }

        string IFileSystem.GetTempFile(string directory, string ext)
        {
            // Path.ChangeExtension with a null ext strips any extension, so passing null yields
            // just the bare GUID name inside directory.
            return Path.Combine(directory, Path.ChangeExtension(Guid.NewGuid().ToString(), ext));
        }
    }
}
