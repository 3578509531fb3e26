/*
 * Expands a path pattern into the full names of matching files. The pattern is split on the
 * directory separator and walked recursively, starting from the current working directory. Each
 * part except the last selects subdirectories, either by a name or wildcard or, when it is rooted
 * after expansion, as one absolute folder that replaces the current one. The last part is a file
 * wildcard, and every match is added to one shared list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.Deployment.Metadata;

namespace Eldatix.CD.Admin.Client.Helpers
{
    class FileHelper
    {
        public static List<string> GetFilesByPattern(string pattern)
        {
            var filesList = new List<string>();
            // Null or empty patterns yield an empty list without touching the disk.
            if (string.IsNullOrEmpty(pattern))
            {
                return filesList;
            }
            var directory = new DirectoryInfo(".");
            var patternParts = pattern.Split(Path.DirectorySeparatorChar);
            CollectFilesByPattern(directory, patternParts, filesList);
            return filesList;
        }

        private static void CollectFilesByPattern(DirectoryInfo directory, string[] patternParts, List<string> fileList)
        {
            if (patternParts.Length == 1)
            {
                fileList.AddRange(directory.GetFiles(patternParts.First()).Select(file => file.FullName));
                return;
            }

            var folderName = ExpandDirectoryName(patternParts.First());
            IEnumerable<DirectoryInfo> subDirectories;
            if (Path.IsPathRooted(folderName))
            {
                // A bare drive such as "C:" gets a separator appended, so the folder is the drive
                // root rather than the current folder on that drive.
                if (folderName.EndsWith(Path.VolumeSeparatorChar.ToString()))
                {
                    folderName += Path.DirectorySeparatorChar;
                }
                subDirectories = new[] { new DirectoryInfo(folderName) };
            }
            else
            {
                subDirectories = directory.GetDirectories(folderName);
            }
            foreach (var subDirectory in subDirectories)
            {
                CollectFilesByPattern(subDirectory, patternParts.Skip(1).ToArray(), fileList);
            }
        }

        private static string ExpandDirectoryName(string folderName)
        {
            if (folderName == null)
                return null;

            // Example: for %cddataroot%\Logs\*.log the first part is matched case-insensitively
            // and mapped to the install root; any other part, such as %TEMP%, goes through
            // environment variable expansion.
            switch (folderName.ToUpper())
            {
                case "%CDDATAROOT%":
                    return DeploymentEnvironment.InstallRoot;
                default:
                    return System.Environment.ExpandEnvironmentVariables(folderName);
            }
        }
    }
}
