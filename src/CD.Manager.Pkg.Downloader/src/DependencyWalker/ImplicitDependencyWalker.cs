/*
 * Works out the platform packages that resolved packages need because of their package type, not
 * their declared dependencies, and looks them up through the package locator. Walk builds a list
 * of implicit entries for each package from its PackageType. It groups the entries by package id
 * and merges each group into one entry. It then asks the locator for any version of each id. Found
 * packages get the merged applications, and ids the locator cannot find become resolve errors. The
 * configuration provider's server mode adds extra packages for server modules and applications.
 */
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
        /// <summary>
        /// Adds the platform packages that each package type implicitly depends on.
        /// </summary>
        private class ImplicitDependencyWalker
        {
            private readonly IPackageLocator _packageLocator;
            private readonly IConfigurationProvider _configurationProvider;

            public ImplicitDependencyWalker(IPackageLocator packageLocator, IConfigurationProvider configurationProvider)
            {
                _packageLocator = packageLocator;
                _configurationProvider = configurationProvider;
            }

            /// <summary>
            /// Finds the implicit dependencies of the packages.
            /// </summary>
            /// <param name="packages"> Packages resolved from the explicit dependencies. </param>
            /// <returns> Found platform packages and the ones that could not be found. </returns>
            public PackageDependencyWalkerResult Walk(IEnumerable<IInstallerPackage> packages)
            {
                // GetImplicitDependencies returns a deferred LINQ query, so the type switch and
                // grouping run only when the loop below enumerates it.
                var implicitDependencies = GetImplicitDependencies(packages);
                List<IInstallerPackage> installerPackages = new List<IInstallerPackage>();
                List<DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError> errors = new List<DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError>();

                foreach (var dependency in implicitDependencies)
                {
                    // Both version bounds are null, so no version range is imposed. The deploy
                    // mode is the merged one for the whole group.
                    var installerPackage = _packageLocator.FindPackage(dependency.PackageId, null, null, dependency.DeployMode);
                    if (installerPackage == null)
                    {
                        // A missing platform package is reported under its id with an empty
                        // dependency array, because no declared dependency led to it. The loop
                        // carries on with the remaining ids.
                        errors.Add(new DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError(dependency.PackageId, Array.Empty<IDependency>()));
                    }
                    else
                    {
                        // The applications merged from every package that implied this id are
                        // added to the located package.
                        installerPackage.AddApplications(dependency.Applications);
                        installerPackages.Add(installerPackage);
                    }
                }

                return new PackageDependencyWalkerResult(installerPackages.ToArray(), errors.ToArray());
            }

            /// <summary>
            /// Chooses platform package ids by package type. Server modules, Prism modules and
            /// applications break out of the switch and then also get the Platform packages. Types
            /// not named in the switch get only Platform. The listed platform, tools, manager and
            /// host types return an empty list.
            /// </summary>
            private List<ImplicitDependency> GetImplicitDependenciesForPackage(IInstallerPackage package)
            {
                List<ImplicitDependency> dependencies = new List<ImplicitDependency>();

                switch (package.PackageType)
                {
                    case PackageType.ServerModule:
                        AddImplicitDependencies(dependencies, PlatformPackages.DesktopServer, package.DeployMode, package.Applications);
                        AddImplicitDependencies(dependencies, PlatformPackages.DesktopManagement, package.DeployMode, package.Applications);
                        if (_configurationProvider.IsServerMode)
                        {
                            // Server-mode extras are always added as NugetOnly, whatever the
                            // package's own deploy mode is.
                            AddImplicitDependencies(dependencies, PlatformPackages.AdditionalServerModePackages, DeployMode.NugetOnly, package.Applications);
                        }
                        break;
                    case PackageType.PrismModule:
                        AddImplicitDependencies(dependencies, PlatformPackages.DesktopClient, package.DeployMode, package.Applications);
                        AddImplicitDependencies(dependencies, PlatformPackages.DesktopManagement, package.DeployMode, package.Applications);
                        break;
                    case PackageType.Application:
                        AddImplicitDependencies(dependencies, PlatformPackages.DesktopManagement, package.DeployMode, package.Applications);
                        if (_configurationProvider.IsServerMode)
                        {
                            AddImplicitDependencies(dependencies, PlatformPackages.AdditionalServerModePackages, DeployMode.NugetOnly, package.Applications);
                        }
                        break;
                    case PackageType.PlatformRuntime:
                    case PackageType.PlatformTools:
                    case PackageType.Manager:
                    case PackageType.DesktopClientHost:
                    case PackageType.DesktopServerHost:
                    case PackageType.DesktopAdminClient:
                        return dependencies;
                }

                // Reached by every type that breaks out of the switch or is not named in it.
                AddImplicitDependencies(dependencies, PlatformPackages.Platform, package.DeployMode, package.Applications);
                return dependencies;
            }

            /// <summary>
            /// Each id becomes its own entry with the same deploy mode and applications. Duplicates
            /// of an id across packages are merged later by GetImplicitDependencies.
            /// </summary>
            private static void AddImplicitDependencies(List<ImplicitDependency> dependencies, IEnumerable<string> packageIds, DeployMode deployMode, IEnumerable<string> applications)
            {
                dependencies.AddRange(packageIds.Select(x => new ImplicitDependency(x, deployMode, applications)));
            }

            private IEnumerable<ImplicitDependency> GetImplicitDependencies(IEnumerable<IInstallerPackage> packages)
            {
                // Grouping by PackageId keeps one entry per platform package, however many
                // packages or package types imply it.
                return packages
                    .SelectMany(x => GetImplicitDependenciesForPackage(x))
                    .GroupBy(x => x.PackageId)
                    .Select(x => GetImplicitDependencyForPackage(x));
            }

            /// <summary>
            /// Merges the dependencies on one package: it is a module if any of them is one, and gets all their applications.
            /// </summary>
            private static ImplicitDependency GetImplicitDependencyForPackage(IGrouping<string, ImplicitDependency> dependencies)
            {
                var packageId = dependencies.Key;
                // Starts as NugetOnly and can only change to Module, so one Module entry in the
                // group is enough. Example: a ServerModule in Module mode with application x and a
                // PrismModule in NugetOnly mode with application y both imply the
                // DesktopManagement ids. Each merged entry is then Module with applications x and
                // y.
                DeployMode deployMode = DeployMode.NugetOnly;
                // A set, so an application named by several packages in the group appears once.
                HashSet<string> applications = new HashSet<string>();

                foreach (var dependency in dependencies)
                {
                    if (dependency.DeployMode == DeployMode.Module)
                    {
                        deployMode = DeployMode.Module;
                    }

                    foreach (var application in dependency.Applications)
                    {
                        applications.Add(application);
                    }
                }

                return new ImplicitDependency(packageId, deployMode, applications);
            }

            /// <summary>
            /// Holds one platform package id with the deploy mode and applications it should
            /// receive.
            /// </summary>
            private class ImplicitDependency
            {
                public ImplicitDependency(string packageId, DeployMode deployMode, IEnumerable<string> applications)
                {
                    PackageId = packageId;
                    DeployMode = deployMode;
                    // Copies the applications into its own set, so later changes to the caller's
                    // collection do not show up here.
                    Applications = new HashSet<string>(applications);
                }

                public string PackageId { get; }

                public DeployMode DeployMode { get; }

                public ICollection<string> Applications { get; }
            }
        }
    }
}
