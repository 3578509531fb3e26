/*
 * Resolves packages and manifests by preferring what is already installed and falling back to an
 * installation source. FindPackage and FindManifest both query the installed repository first and
 * consult the source only when that returns null. Installed hits are converted with the requested
 * deploy mode and marked as not needing download; source hits keep whatever flag the conversion
 * gives them.
 */
using System;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    class RepairSourcePackageLocator : IPackageLocator
    {
        private readonly InstallationSource.InstallationSource _installationSource;
        private readonly IPackageRepository _installedPackageRepository;

        public RepairSourcePackageLocator(InstallationSource.InstallationSource installationSource, IPackageRepository installedPackageRepository)
        {
            _installationSource = installationSource;
            _installedPackageRepository = installedPackageRepository;
        }

        public IInstallerPackage FindPackage(string id, Version minVersion, Version maxVersion, DeployMode deployMode)
        {
            var installedPackage = FindInstalledPackage(id, minVersion, maxVersion);

            if (installedPackage != null)
            {
                var package = installedPackage.ToInstallerPackage(deployMode);
                package.ShouldDownload = false;
                return package;
            }

            var sourcePackage = this._installationSource.FindPackage(id, minVersion, maxVersion);

            // Neither store has a match in the range, so the caller gets null rather than an
            // exception.
            if (sourcePackage == null)
                return null;

            return sourcePackage.ToInstallerPackage(deployMode);
        }

        public T FindManifest<T>(string id, Version version) where T : class
        {
            // This uses the same order as FindPackage: an installed manifest wins even if the
            // source holds one for that id and version.
            var installedManifest = FindInstalledPackageManifest<T>(id, version);
            if (installedManifest != null)
                return installedManifest;

            return _installationSource.FindManifest<T>(id, version);
        }

        private Repository.Contracts.IPackageMetadata FindInstalledPackage(string id, Version minVersion,
            Version maxVersion)
        {
            return _installedPackageRepository.FindPackage(id, minVersion, maxVersion);
        }

        private T FindInstalledPackageManifest<T>(string id, Version version) where T : class
        {
            return _installedPackageRepository.FindManifest<T>(id, version);
        }
    }
}
