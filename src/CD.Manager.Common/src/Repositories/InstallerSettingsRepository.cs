/*
 * Holds the single installer settings record in Installer.state under the Packages data folder,
 * using the single-object JSON repository base. It is exported for MEF, and the string constructor
 * accepts any other file path.
 */
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Common.Helpers;
using System.ComponentModel.Composition;
using System.IO;

namespace Eldatix.CD.Manager.Common.Repositories
{
    [Export]
    public class InstallerSettingsRepository : JsonRepositorySingle<InstallerSettings>
    {
        public const string FileName = "Installer.state";

        public InstallerSettingsRepository()
            : base(Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages), FileName))
        {
        }

        public InstallerSettingsRepository(string jsonFile)
            : base(jsonFile)
        {
        }
    }
}
