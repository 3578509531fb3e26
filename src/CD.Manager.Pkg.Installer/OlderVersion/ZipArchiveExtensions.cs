/*
 * Lists the immediate children of one folder inside a zip archive. Entry names under the folder
 * prefix have the prefix stripped, then are split on '/' to separate files lying directly in the
 * folder from the names of subfolders.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

#endregion

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public static class ZipArchiveExtensions
    {
        public static IEnumerable<string> GetFilesInDirectory(this ZipArchive zipArchive, string directoryPath)
        {
            // For entries content/readme.txt, content/bin/a.dll and content/, the stripped names
            // readme.txt, bin/a.dll and an empty string yield only readme.txt; the empty name is
            // dropped.
            return
                GetEntriesInDictionary(zipArchive, directoryPath)
                    .Select(x => x.Split(Path.AltDirectorySeparatorChar))
                    .Where(x => x.Length == 1 && x[0].Length > 0)
                    .Select(x => x.First()).Distinct();
        }

        public static IEnumerable<string> GetDirectoriesInDirectory(this ZipArchive zipArchive, string directoryPath)
        {
            // The same entries yield bin once after Distinct, even when several files or an
            // explicit bin/ entry share that first segment.
            return
                GetEntriesInDictionary(zipArchive, directoryPath)
                    .Select(x => x.Split(Path.AltDirectorySeparatorChar))
                    .Where(x => x.Length > 1)
                    .Select(x => x.First()).Distinct();
        }

        private static IEnumerable<string> GetEntriesInDictionary(this ZipArchive zipArchive, string directoryPath)
        {
            directoryPath = AdjustDirectoryPath(directoryPath);
            // Matching is case-insensitive on the full entry name, and ToArray fixes the list
            // before the caller's stream is disposed.
            return
                zipArchive.Entries
                    .Where(x => x.FullName.StartsWith(directoryPath, StringComparison.InvariantCultureIgnoreCase))
                    .Select(x => x.FullName.Substring(directoryPath.Length))
                    .ToArray();
        }

        private static string AdjustDirectoryPath(string directoryPath)
        {
            // On Windows backslashes become '/', and exactly one trailing '/' is appended, so
            // content matches content/... but not contents/....
            directoryPath = directoryPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Trim(Path.AltDirectorySeparatorChar) + Path.AltDirectorySeparatorChar;
            return directoryPath;
        }
    }
}
