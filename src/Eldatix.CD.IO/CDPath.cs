using System;
using System.IO;

namespace Eldatix.CD.IO
{
    internal static class CDPath
    {
        /// <summary>
        /// Joins a folder and a relative (or absolute) path, turning backslashes into the
        /// platform's separator so the same paths work where the separator is '/'.
        /// </summary>
        public static string Combine(string directory, string path)
        {
            if (Path.DirectorySeparatorChar != '\\')
            {
                path = path.Replace('\\', Path.DirectorySeparatorChar);
            }

            return Path.GetFullPath(Path.Combine(directory, path));
        }
    }
}
