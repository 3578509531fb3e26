using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace CD.Installer.CustomActions.Helpers
{
    internal static class VersionHelper
    {
        private const string ManagerExecutable = "CD.Manager.Gui.exe";

        /// <summary>
        /// Version from a package file name such as "CD.Manager.1.2.3.4.nupkg".
        /// </summary>
        public static Version GetManagerPackageVersion(string packagePath)
        {
            var match = Regex.Match(Path.GetFileName(packagePath), @"\.(?<version>\d+(\.\d+){1,3})\.nupkg$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ArgumentException($"No version in package name '{packagePath}'.", nameof(packagePath));
            }

            return new Version(match.Groups["version"].Value);
        }

        /// <summary>
        /// True when the Manager in the directory has a file version at or above the package
        /// version; false when no Manager is installed there.
        /// </summary>
        public static bool IsInstalledVersionHigherOrEqual(Version packageVersion, string installDir)
        {
            var managerPath = Path.Combine(installDir, ManagerExecutable);
            if (!File.Exists(managerPath))
            {
                return false;
            }

            var fileVersion = FileVersionInfo.GetVersionInfo(managerPath).FileVersion;
            return Version.TryParse(fileVersion, out var installedVersion) && installedVersion >= packageVersion;
        }
    }
}
