/*
 * Declares installing a package from a source repository into a local one, removing it again, and
 * checking whether the local repository holds a given id and version.
 */
using System;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public partial interface IPackageInstaller
    {
        IPackageRepository LocalPackageRepository { get; }
        IPackageRepository SourcePackageRepository { get; }

        /// <summary>
        /// Content is extracted only when destinationDir is non-null and toBeDeployed is true; the
        /// nupkg is copied either way.
        /// </summary>
        void Install(string id, Version version, bool toBeDeployed, string destinationDir, bool useDedicatedSubfolder);

        /// <summary>
        /// extractPackageIdFolder is bound to the implementation's useDedicatedSubfolder.
        /// </summary>
        void Uninstall(string id, Version version, string destinationDir, bool extractPackageIdFolder);

        bool IsInstalled(string packageId, Version packageVersion);
    }
}
