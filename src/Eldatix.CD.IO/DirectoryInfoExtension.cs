using System;
using System.IO;

namespace Eldatix.CD.IO
{
    /// <summary>
    /// Finds files and folders by a path relative to a folder. Relative paths may use either
    /// separator, as callers write them with backslashes.
    /// </summary>
    public static class DirectoryInfoExtension
    {
        public static FileInfo GetFile(this DirectoryInfo directory, string path)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            if (path == null) throw new ArgumentNullException(nameof(path));

            return new FileInfo(CDPath.Combine(directory.FullName, path));
        }

        public static DirectoryInfo GetDirectory(this DirectoryInfo directory, string path)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            if (path == null) throw new ArgumentNullException(nameof(path));

            return new DirectoryInfo(CDPath.Combine(directory.FullName, path));
        }
    }
}
