/*
 * Keeps the record of installed applications in a JSON state file named Applications.state inside
 * the Packages data folder. The Export attribute lets a MEF container supply it, and the
 * constructor fixes the file path.
 */
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Deployment.Metadata.Repositories;
using System.ComponentModel.Composition;
using System.IO;
using Eldatix.CD.Deployment.Metadata.Entities;

namespace Eldatix.CD.Manager.Common.Repositories
{
    [Export]
    public class InstalledApplicationsRepository : JsonRepository<InstalledApplication>
    {
        public const string FileName = "Applications.state";

        public InstalledApplicationsRepository()
            : base(Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Packages), FileName))
        {
        }
    }
}
