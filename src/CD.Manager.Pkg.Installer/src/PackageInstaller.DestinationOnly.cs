using System;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public partial interface IPackageInstaller
    {
        /// <summary>
        /// Earlier form without toBeDeployed: content is deployed whenever a destination is given.
        /// </summary>
        void Install(string id, Version version, string destinationDir, bool extractPackageIdFolder);
    }

    public partial class PackageInstaller
    {
        public void Install(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            Install(id, version, true, destinationDir, extractPackageIdFolder);
        }
    }
}
