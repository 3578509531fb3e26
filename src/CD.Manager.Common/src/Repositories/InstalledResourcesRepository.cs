/*
 * Stores installed resources in Resources.state within the Packages data folder, and is exported
 * for MEF composition. A second constructor takes any JSON file path, so callers can point it at
 * another file.
 */
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Deployment.Contract.Module;
using System.ComponentModel.Composition;
using System.IO;

namespace Eldatix.CD.Manager.Common.Repositories
{
    [Export]
    public class InstalledResourcesRepository : JsonRepository<Resource>
    {
        public const string FileName = "Resources.state";

        public InstalledResourcesRepository()
            : base(Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages), FileName))
        {
        }

        public InstalledResourcesRepository(string jsonFile)
            : base(jsonFile)
        {
        }
    }
}
