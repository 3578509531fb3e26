using System;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    /// <summary>
    /// PackageFinder class to find and send back info about the package being worked with.
    /// </summary>
    internal class InstallationSourcePackageLocator : IPackageLocator
    {
        private readonly InstallationSource.InstallationSource _installationSource;
        private readonly IPackageRepository _installedPackageRepository;

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        /// <param name="installationSource"> Source of the installer. </param>
        /// <param name="installedPackageRepository"> Repository of the installed packages. </param>
        public InstallationSourcePackageLocator(InstallationSource.InstallationSource installationSource, IPackageRepository installedPackageRepository)
        {
            _installationSource = installationSource;
            _installedPackageRepository = installedPackageRepository;
        }

        /// <summary>
        /// Finds a package with given info and returns info about it.
        /// </summary>
        /// <param name="id"> ID of the package we want to find. </param>
        /// <param name="minVersion"> The minimum version allowed. </param>
        /// <param name="maxVersion"> The maximum version allowed. </param>
        /// <param name="deployMode"> how do we deployt the application. </param>
        /// <returns> Info about the package, it's Id, version, will it download and so on... </returns>
        public IInstallerPackage FindPackage(string id, Version minVersion, Version maxVersion, DeployMode deployMode)
        {
            // The installation source is asked first; installed packages are used only when the
            // source has no match in the range.
            var installationSourcePackage = _installationSource.FindPackage(id, minVersion, maxVersion)
                ?.ToInstallerPackage(deployMode);

            if (installationSourcePackage != null)
            {
                return installationSourcePackage;
            }

            var installedPackage = _installedPackageRepository.FindPackage(id, minVersion, maxVersion);
            if (installedPackage != null)
            {
                var installedPackageManifest = installedPackage.ToInstallerPackage(deployMode);
                // A package found only among the installed ones is already present, so it is
                // marked not to be downloaded; packages from the source keep the default of true.
                installedPackageManifest.ShouldDownload = false;
                return installedPackageManifest;
            }

            // Null when neither place has a match; both walkers turn this into a resolve error.
            return null;
        }

        /// <summary>
        /// Accessor to get the manifest of the package from the installation source, or else from the installed packages.
        /// </summary>
        /// <typeparam name="T"> Data Type, type of the manifest. </typeparam>
        /// <param name="id"> Id of the inspected package. </param>
        /// <param name="version"> Vesrion of the inspected package. </param>
        /// <returns> the manifest. </returns>
        public T FindManifest<T>(string id, Version version) where T : class
        {
            // Same order as FindPackage: the source wins, and the installed manifest, possibly
            // null, is returned only when the source has none.
            var manifest = _installationSource.FindManifest<T>(id,version);
            if (manifest != null)
            {
                return manifest;
            }
            return _installedPackageRepository.FindManifest<T>(id,version);
        }
    }
}
