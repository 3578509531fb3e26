using Eldatix.CD.Deployment.Metadata;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Eldatix.CD.Manager.Common.Helpers
{
    /// <summary>
    /// Provides methods to return path to predefined location, like installation, data and cache folders.
    /// </summary>
    public static class PlatformFoldersHelper
    {
        /// <summary>
        /// Read once when the type is first used, so later changes to
        /// DeploymentEnvironment.InstallRoot are not seen.
        /// </summary>
        private static readonly string InstallationRoot = DeploymentEnvironment.InstallRoot;
        /// <summary>
        /// Gets the Product name.
        /// </summary>
        public const string ProductName = "BrameNia";

        /// <summary>
        /// Gets the Data Folder path
        /// </summary>
        public static string GetDataFolder(PlatformFolders folder) =>
            Path.Combine(InstallationRoot, GetFolderName(folder));

        /// <summary>
        /// Every PlatformFolders value must be a declared field carrying FolderNameAttribute. First
        /// throws without one, and an undefined value's ToString is a number, so GetField returns
        /// null.
        /// </summary>
        public static string GetFolderName(PlatformFolders folder) =>
            typeof(PlatformFolders).GetField(folder.ToString())
                .GetCustomAttributes()
                .OfType<FolderNameAttribute>()
                .Select(i => i.Name.Replace('\\', Path.DirectorySeparatorChar))
                .First();
    }
}
