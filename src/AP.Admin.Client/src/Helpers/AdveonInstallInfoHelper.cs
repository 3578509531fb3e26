/*
 * Answers questions about the local server installation by building paths under
 * DeploymentEnvironment.InstallRoot. It looks up connection strings in the installed-resources
 * repository and reads version attributes of the running assembly. Each call reads current state,
 * because nothing is cached.
 */
using System;
using System.IO;
using System.Reflection;
using Eldatix.AP.Common.Reflection;
using Eldatix.CD.Admin.Client.Helpers.BackupServiceHelpers;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Common.Repositories;

namespace Eldatix.CD.Admin.Client.Helpers
{
    internal static class AdveonInstallInfoHelper
    {
        public static bool IsLuceneIndexAvailable()
        {
            // Only checks that the folder exists; an empty folder still counts as available.
            return Directory.Exists(Path.Combine(DeploymentEnvironment.InstallRoot, "Database", "Lucene"));
        }

        public static string GetDocumentsPath(out string backupRelativePath)
        {
            // Returns the absolute documents folder. The out parameter receives the same path
            // relative to the install root, for example Repository\Documents\Default with the
            // built-in fallbacks.
            string documentDirectoryPath = Path.Combine(DeploymentEnvironment.InstallRoot, BackupConstants.DocumentDirectoryPathRelativeToDataRoot, BackupConstants.DefaultRepositoryName);
            backupRelativePath = Path.Combine(BackupConstants.DocumentDirectoryPathRelativeToDataRoot, BackupConstants.DefaultRepositoryName);
            return documentDirectoryPath;
        }

        public static DirectoryInfo GetDocumentRepositoryRoot()
        {
            // Built from fixed folder names, so it differs from GetDocumentsPath's base if the
            // DocumentDirectoryPathRelativeToDataRoot setting is changed.
            var documentRepoRoot = new DirectoryInfo(Path.Combine(DeploymentEnvironment.InstallRoot, "Repository", "Documents"));
            return documentRepoRoot;
        }

        public static string GetConnectionString(string resourceAlias)
        {
            // Matches the alias ignoring case; the null-conditional gives null when Get returns no
            // resource.
            return new InstalledResourcesRepository().Get(resource => string.Equals(resource.Alias, resourceAlias, StringComparison.InvariantCultureIgnoreCase))?.ConnectionString;
        }
        public static bool IsServerInstalled()
        {
            string installRoot = DeploymentEnvironment.InstallRoot;
            // An unset root, or a root whose folder doesn't exist, counts as no server installed.
            return !String.IsNullOrEmpty(installRoot) && Directory.Exists(installRoot);
        }

        public static string GetPlatformInstalledVersion()
        {
            // Both version methods read attributes of this executing assembly through extension
            // methods: the assembly version here, the informational version below.
            var version = Assembly.GetExecutingAssembly().GetAssemblyVersion();
            return version;
        }
        public static string GetAdminClientInstalledVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetAssemblyInformationalVersion();
            return version;
        }
    }
}
