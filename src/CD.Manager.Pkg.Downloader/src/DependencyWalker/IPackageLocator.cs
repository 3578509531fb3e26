/*
 * Finds an installer package within a version range, or a typed manifest for one exact version.
 */
using System;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public interface IPackageLocator
    {
        IInstallerPackage FindPackage(string id, Version minVersion, Version maxVersion, DeployMode deployMode);
        T FindManifest<T>(string id, Version version) where T : class;
    }
}
