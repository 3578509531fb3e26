/*
 * Exposes install information as an instance type exported through MEF, so importers can receive
 * it by injection. Every member except the version lookup forwards to the static install-info
 * helper, and the version comes from the deployment metadata for the application name held in
 * BackupConstants.
 */
using System.ComponentModel.Composition;
using System.IO;
using Eldatix.CD.Manager.Common;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Admin.Client.Helpers.BackupServiceHelpers;

namespace Eldatix.CD.Admin.Client.Helpers
{
    [Export(typeof(AdveonInstallInfo))]
    public class AdveonInstallInfo
    {
        public bool IsServerInstalled()
        {
            return AdveonInstallInfoHelper.IsServerInstalled();
        }

        public bool IsLuceneIndexAvailable()
        {
            return AdveonInstallInfoHelper.IsLuceneIndexAvailable();
        }

        /// <summary>
        /// Passes the helper's out value straight through, so the caller gets both the documents
        /// path and the backup-relative path from one call.
        /// </summary>
        public string GetDocumentsPath(out string backupRelativePath)
        {
            return AdveonInstallInfoHelper.GetDocumentsPath(out backupRelativePath);
        }

        public string GetAdveonInstalledVersion()
        {
            return DeploymentEnvironment.VersionFor(BackupConstants.AdveonApplicationName);
        }           
        
        public string GetConnectionString(string resourceAlias)
        {
            return AdveonInstallInfoHelper.GetConnectionString(resourceAlias);
        }


        public DirectoryInfo GetDocumentRepositoryRoot()
        {
            return AdveonInstallInfoHelper.GetDocumentRepositoryRoot();
        }
    }
}
