using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public partial class PackageDependencyWalker
    {
        private readonly IPackageLocator _packageLocator;
        private readonly IConfigurationProvider _configurationProvider;

        public PackageDependencyWalker(IPackageLocator packageLocator, IConfigurationProvider configurationProvider)
        {
            _packageLocator = packageLocator;
            _configurationProvider = configurationProvider;
        }

        /// <summary>
        /// Walks throught an installer packages returned from search source and add implicit dependencies for the platform packages.
        /// </summary>
        /// <param name="packages"> IEnumerable<Package> Search Result of the Application Id. </param>
        /// <param name="additionalPackages"> IEnumerable<Package> Search Result of the ConfigurationProvider.AdditionalPackages </param>
        /// <param name="addImplicitDependencies"> bool option to add the implicit platform packages. </param>
        /// <returns> PackageDependencyWalkerResult containing resources - an array of packages and errors - an array of resolve errors. </returns>
        public PackageDependencyWalkerResult Walk(IEnumerable<IPackage> packages, IEnumerable<IPackage> additionalPackages, bool addImplicitDependencies)
        {
            // Without implicit dependencies the explicit result is only filtered; no Distinct by
            // id and version is applied on this path.
            if (addImplicitDependencies)
            {
                var explicitResult = new ExplicitDependencyWalker(_packageLocator).Walk(packages, additionalPackages);
                var implicitResult = new ImplicitDependencyWalker(_packageLocator, _configurationProvider).Walk(explicitResult.Resources);

                // Errors from both walks are kept, and Union drops any that compare equal.
                var errors = explicitResult.Errors.Union(implicitResult.Errors).ToArray();
                // Explicit packages are listed before implicit ones, and Distinct keeps the first
                // package it meets for each id and version.
                var installerPackages = explicitResult.Resources
                    .Union(implicitResult.Resources)
                    .FilterOutPackagesWithDifferentDeployMode()
                    .Distinct(new InstallerPackageComparer())
                    .ToArray();

                return new PackageDependencyWalkerResult(FilterPackages(installerPackages), errors);
            }
            else
            {
                var explicitResult = new ExplicitDependencyWalker(_packageLocator).Walk(packages, additionalPackages);
                return new PackageDependencyWalkerResult(FilterPackages(explicitResult.Resources), explicitResult.Errors);
            }
        }


        /// <summary>
        /// In server mode with a module application among the packages, every package is kept;
        /// otherwise only modules remain, so NugetOnly packages are left out. An empty array comes
        /// back empty.
        /// </summary>
        private IInstallerPackage[] FilterPackages(IInstallerPackage[] packages)
        {
            if(ShouldBeAdditionalPackagesInstalled(packages))
            {
                return packages;
            }

            return packages
                .Where(x => x.DeployMode == DeployMode.Module)
                .ToArray();
        }

        private bool ShouldBeAdditionalPackagesInstalled(IInstallerPackage[] packages)
        {
            bool isRootApplication = packages
                .Any(x => x.PackageType == PackageType.Application && x.DeployMode == DeployMode.Module);

            return _configurationProvider.IsServerMode && isRootApplication;
        }

        /// <summary>
        /// Treats packages as equal by id and version alone, whatever their deploy mode, type or
        /// applications.
        /// </summary>
        internal class InstallerPackageComparer : IEqualityComparer<IInstallerPackage>
        {
            /// <summary>
            /// Checks weather the packages are the same version and id.
            /// </summary>
            /// <param name="x"> Package to compare </param>
            /// <param name="y"> Package to compare to </param>
            /// <returns> boolean representing if both packages' ids and versions are the same. </returns>
            public bool Equals(IInstallerPackage x, IInstallerPackage y)
            {
                if (x == null && y == null)
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                // Ordinal, case-sensitive comparison: "Foo" and "foo" are different packages.
                if (!string.Equals(x.Id, y.Id))
                {
                    return false;
                }
                // Version.Equals compares every component, so 1.0 and 1.0.0 are not equal: the
                // build part is -1 in one and 0 in the other.
                if (!Equals(x.Version, y.Version))
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Returns an int representing the id and version of the package.
            /// </summary>
            /// <param name="obj"> Package which hashcode we want. </param>
            public int GetHashCode(IInstallerPackage obj)
            {
                // Combines the two hashes with a 397 multiplier; equal id and version always give
                // equal hashes, as Equals requires.
                return ((obj?.Id.GetHashCode() ?? 0) * 397) ^ (obj?.Version?.GetHashCode() ?? 0);
            }
        }
    }
}
