/*
 * Contract for installing and removing versioned packages from a source repository into a local
 * one, with optional content copy to a folder, plus install checks and cache clearing.
 */
using System;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public interface IPackageInstaller
    {
        IPackageRepository LocalPackageRepository { get; }
        IPackageRepository SourcePackageRepository { get; }
        void Install(string id, Version version, string destinationDir, bool extractPackageIdFolder);
        void Uninstall(string id, Version version, string destinationDir, bool extractPackageIdFolder);
        bool IsInstalled(string packageId, Version packageVersion);
        void ClearCache();
    }
}
