using System;
using System.IO;

namespace Eldatix.CD.IO
{
    /// <summary>
    /// Folders relative to the process's current directory.
    /// </summary>
    public static class CDDirectoryInfo
    {
        public static DirectoryInfo CurrentDirectory => new DirectoryInfo(Directory.GetCurrentDirectory());

        /// <summary>
        /// An absolute path is taken as is; a relative one is resolved against the current
        /// directory.
        /// </summary>
        public static DirectoryInfo GetDirectory(string path) => CurrentDirectory.GetDirectory(path);
    }
}
