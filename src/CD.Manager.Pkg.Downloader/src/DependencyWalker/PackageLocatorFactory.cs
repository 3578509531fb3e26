/*
 * Chooses the package locator for a walk depending on whether repair mode is on.
 */
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    /// <summary>
    /// Factory to create the package locators (Repo or Installation)
    /// </summary>
    public class PackageLocatorFactory
    {
        /// <summary>
        /// The one shared instance; the private constructor keeps other code from creating more.
        /// </summary>
        public static PackageLocatorFactory Default { get; } = new PackageLocatorFactory();
        private PackageLocatorFactory()
        {
        }

        public IPackageLocator Get(InstallationSource.InstallationSource installationSource, IPackageRepository installedPackageRepository, bool repairMode)
        {
            // Both locators are built over the same installation source and installed package
            // repository; only the locator class differs.
            if (repairMode)
            {
                return new RepairSourcePackageLocator(installationSource, installedPackageRepository);
            }

            return new InstallationSourcePackageLocator(installationSource, installedPackageRepository);
        }
    }
}
