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
        /// Class inherits from AbstractDependencyWalker and implements it into it's functions.
        /// This class modifies AbstractDependencyWalker to walk through a package's dependency packages' info.
        /// </summary>
        private class ExplicitDependencyWalker : AbstractDependencyWalker<IInstallerPackage, IDependency, string>
        {
            private readonly IPackageLocator _packageLocator;
            private readonly Dictionary<IDependency, IInstallerPackage> _packageLookupCache;
            private readonly DependencyCache _dependencyCache;

            /// <summary>
            /// Both caches live as long as this walker, and PackageDependencyWalker creates a new
            /// one for every Walk.
            /// </summary>
            internal ExplicitDependencyWalker(IPackageLocator packageLocator) : base(null, null)
            {
                _packageLocator = packageLocator;
                _packageLookupCache = new Dictionary<IDependency, IInstallerPackage>(new DependencyComparer());
                _dependencyCache = new DependencyCache();
            }

            /// <summary>
            /// checks all manifests we started with trough, and all their dependencies.
            /// </summary>
            /// <param name="packages"> Packages from the first manifest. </param>
            /// <param name="additionalPackages"> Packages from second manifest. (could be empty)</param>
            /// <returns> The resolved installer packages and the resolve errors. </returns>
            public PackageDependencyWalkerResult Walk(IEnumerable<IPackage> packages, IEnumerable<IPackage> additionalPackages)
            {
                List<DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError> errors = new List<DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError>();
                List<IInstallerPackage> installerPackages = new List<IInstallerPackage>();

                // Requested packages start as modules; additional packages start as NugetOnly and
                // become modules only if something later needs them that way.
                foreach (var x in packages)
                {
                    AddInstallerPackage(installerPackages, errors, x, DeployMode.Module);
                }

                foreach (var x in additionalPackages)
                {
                    AddInstallerPackage(installerPackages, errors, x, DeployMode.NugetOnly);
                }

                // The base walker then follows the dependencies of everything found so far.
                var result = Walk(installerPackages);
                errors.AddRange(result.Errors);

                // CreateResult has to come last, because it writes the final cached deploy modes
                // and applications onto the resolved packages.
                return CreateResult(result.Resources, errors.ToArray());
            }

            /// <summary>
            /// Returns the package's Id.
            /// </summary>
            /// <param name="resource"> Package from which we learn it's Id. </param>
            protected override string GetResourceId(IInstallerPackage resource)
            {
                return resource.Id;
            }

            protected override string GetResourceId(IDependency dependency)
            {
                return dependency.Id;
            }

            /// <summary>
            /// Overrides the GetDependecies found in the AbstractDependencyWalker class.
            /// Function get's the dependencies from the current package and caches them in the DependencyCache class.
            /// </summary>
            /// <param name="resource"> Package we are looking dependencies for. </param>
            /// <returns> IEnumerable List of dependencies for the package. </returns>
            protected override IEnumerable<IDependency> GetDependecies(IInstallerPackage resource)
            {
                // Lazy: the cache is updated only as the base walker enumerates. Each dependency
                // inherits its parent's deploy mode and applications, so a dependency of a module
                // becomes a module and serves the same applications.
                foreach (var dependency in resource.Dependencies)
                {
                    var applications = _dependencyCache.GetApplications(resource.Id);
                    var deployMode = _dependencyCache.GetDeployMode(resource.Id) ?? resource.DeployMode;
                    _dependencyCache.Update(dependency.Id, deployMode, applications);
                    yield return dependency;
                }
            }

            /// <summary>
            /// Resolves the info about the package, as needed, from the dependencies we have.
            /// </summary>
            /// <param name="dependencies"> List of dependencies passed over to get Package info. </param>
            /// <returns> an IInstallerPackage of the wanted package and it's info. </returns>
            protected override IInstallerPackage Resolve(IEnumerable<IDependency> dependencies)
            {
                // An array passed in is reused, so the sequence is enumerated only once.
                var dependenciesArray = dependencies as IDependency[] ?? dependencies.ToArray();
                if (!dependenciesArray.Any())
                {
                    return null;
                }

                var id = dependenciesArray.First().Id;
                // The allowed range is the overlap of all ranges: [1.0, 3.0] and [2.0, 4.0] give
                // 2.0 to 3.0. Min and Max skip null bounds, and a side where every bound is null
                // stays open.
                var maxVersion = dependenciesArray.Min(x => x.MaxVersion);
                var minVersion = dependenciesArray.Max(x => x.MinVersion);

                // All dependencies share one id, so this reads the entry GetDependecies recorded
                // for it, which already carries the deploy mode of the parents.
                DeployMode deployMode = _dependencyCache.IsAnyDependencyDeployedAsModule(dependenciesArray)
                    ? DeployMode.Module
                    : DeployMode.NugetOnly;

                var applications = _dependencyCache.GetApplications(id);
                return FindPackage(id, minVersion, maxVersion, deployMode, applications);
            }

            private void AddInstallerPackage(List<IInstallerPackage> installerPackages, List<DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError> errors, IPackage package, DeployMode deployMode)
            {
                var version = package.Version;
                // Min and max are both the requested version, so only that exact version is
                // accepted.
                var packageDependency = DependencyFactory.Default.Create(package.Id, version, version);

                var installerPackage = FindPackage(packageDependency.Id, packageDependency.MinVersion, packageDependency.MaxVersion, deployMode, package.Applications);
                if (installerPackage != null)
                {
                    installerPackages.Add(installerPackage);
                    return;
                }

                // The error carries the exact-version dependency that failed, and the package is
                // not walked further.
                errors.Add(new DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError(package.Id, new[] { packageDependency }));
            }

            /// <summary>
            /// Find the info and return it wrapped inside an IInstallerPackage.
            /// </summary>
            /// <param name="id"> Id of the package we are looking for. </param>
            /// <param name="minVersion"> minimal version allowed. </param>
            /// <param name="maxVersion"> maximum version allowed. </param>
            /// <param name="deployMode"> how do we install it. </param>
            /// <param name="applications"> application packages. </param>
            /// <returns> IInstallerPackage for that package. </returns>
            private IInstallerPackage FindPackage(string id, Version minVersion, Version maxVersion, DeployMode deployMode, IEnumerable<string> applications)
            {
                var dependency = DependencyFactory.Default.Create(id, minVersion, maxVersion);
                IInstallerPackage package;
                // Keyed by id and range, so each range is looked up once; a null result is cached
                // too, so a missing package is not searched for again. The deploy mode reaches the
                // locator only on the first lookup, and the final mode is set from the cache in
                // CreateResult.
                if (!_packageLookupCache.TryGetValue(dependency, out package))
                {
                    package = _packageLocator.FindPackage(id, minVersion, maxVersion, deployMode);
                    _packageLookupCache.Add(dependency, package);
                }

                // Runs on cache hits as well, so every request still records its deploy mode and
                // applications.
                _dependencyCache.Update(id, deployMode, applications);
                return package;
            }

            private PackageDependencyWalkerResult CreateResult(IInstallerPackage[] resources, DependencyWalkerResult<IInstallerPackage, IDependency, string>.ResolveError[] errors)
            {
                // Throws ArgumentException if a resource has no cache entry; FindPackage always
                // records one for every id it looks up.
                _dependencyCache.SetupByCache(resources);
                return new PackageDependencyWalkerResult(resources, errors);
            }

            /// <summary>
            /// Dependencies match only when id, minimum and maximum version all match; a null bound
            /// matches only another null.
            /// </summary>
            private class DependencyComparer : IEqualityComparer<IDependency>
            {
                public bool Equals(IDependency x, IDependency y)
                {
                    if (x == null && y == null)
                    {
                        return true;
                    }
                    if (x == null || y == null)
                    {
                        return false;
                    }

                    if (!string.Equals(x.Id, y.Id))
                    {
                        return false;
                    }
                    if (!Equals(x.MinVersion, y.MinVersion))
                    {
                        return false;
                    }
                    if (!Equals(x.MaxVersion, y.MaxVersion))
                    {
                        return false;
                    }
                    return true;
                }

                public int GetHashCode(IDependency obj)
                {
                    // Folds the three hashes together with 397, so ranges that differ in one bound
                    // usually hash apart.
                    return ((((obj?.Id.GetHashCode() ?? 0) * 397) ^ (obj?.MinVersion?.GetHashCode() ?? 0)) * 397) ^ (obj?.MaxVersion?.GetHashCode() ?? 0);
                }
            }

            /// <summary>
            /// Saves all the applications and then setups them by their entries wich show which of their applications do we want to download and if we will do it as module or just install it. 
            /// </summary>
            private class DependencyCache
            {
                private readonly Dictionary<string, DependencyCacheEntry> _packageDeployModeCache;

                /// <summary>
                /// Constructor
                /// </summary>
                public DependencyCache()
                {
                    _packageDeployModeCache = new Dictionary<string, DependencyCacheEntry>();
                }
                /// <summary>
                /// Updates info about the applications and stores it's info in an Entry wich we get from their id from the cache.
                /// </summary>
                /// <param name="packageId"> Id of the package. </param>
                /// <param name="deployMode"> Module or NugetOnly. A module is never turned back into NugetOnly. </param>
                /// <param name="applications"> The applications that come with the package. </param>
                public void Update(string packageId, DeployMode deployMode, IEnumerable<string> applications)
                {
                    DependencyCacheEntry entry;
                    // Module is sticky: a later NugetOnly request never turns it back.
                    if (_packageDeployModeCache.TryGetValue(packageId, out entry))
                    {
                        if (entry.DeployMode == DeployMode.NugetOnly && deployMode == DeployMode.Module)
                        {
                            entry.DeployMode = DeployMode.Module;
                        }
                    }
                    else
                    {
                        entry = new DependencyCacheEntry
                        {
                            DeployMode = deployMode
                        };
                        _packageDeployModeCache.Add(packageId, entry);
                    }

                    // Applications are added to the existing set, which drops repeats.
                    foreach (var application in applications)
                    {
                        entry.Applications.Add(application);
                    }
                }
                /// <summary>
                /// Void Function that sets the cached deploy mode and applications on the packages.
                /// </summary>
                public void SetupByCache(IEnumerable<IInstallerPackage> packages)
                {
                    foreach (var package in packages)
                    {
                        SetupByCache(package);
                    }
                }
                /// <summary>
                /// Func that tells whether any of the dependencies is cached as a module. 
                /// </summary>
                public bool IsAnyDependencyDeployedAsModule(IEnumerable<IDependency> dependecies)
                {
                    return dependecies.Any(x => FindEntry(x.Id)?.DeployMode == DeployMode.Module);
                }
                /// <summary>
                /// Func to get the applications cached for the package. 
                /// </summary>
                /// <param name="packageId"> Id of the package we are checking. </param>
                public IEnumerable<string> GetApplications(string packageId)
                {
                    // Empty when the package has not been recorded. The set is read lazily, so the
                    // caller sees its contents at the time of enumeration.
                    var entry = FindEntry(packageId);

                    if (entry == null)
                    {
                        yield break;
                    }

                    foreach (var application in entry.Applications)
                    {
                        yield return application;
                    }
                }
                /// <summary>
                /// Func to get the deploy mode cached for the package, or null if it is not recorded.
                /// </summary>
                public DeployMode? GetDeployMode(string packageId)
                {
                    return FindEntry(packageId)?.DeployMode;
                }

                private DependencyCacheEntry FindEntry(string packageId)
                {
                    DependencyCacheEntry entry;
                    if (_packageDeployModeCache.TryGetValue(packageId, out entry))
                    {
                        return entry;
                    }

                    return null;
                }

                private void SetupByCache(IInstallerPackage package)
                {
                    var entry = FindEntry(package.Id);
                    if (entry == null)
                    {
                        throw new ArgumentException("DeployMode not found for " + package.Id + " package");
                    }

                    package.SetDeployMode(entry.DeployMode);
                    package.AddApplications(entry.Applications);
                }

            }
            /// <summary>
            /// Class we use to store an entry for a dependency. (ex. their id's and deploy modes and so on..)
            /// </summary>
            private class DependencyCacheEntry
            {
                public DependencyCacheEntry()
                {
                    Applications = new HashSet<string>();
                }
                /// <summary>
                /// Module or NugetOnly
                /// </summary>
                public DeployMode DeployMode { get; set; }
                /// <summary>
                /// applications recorded for this package.
                /// </summary>
                public ICollection<string> Applications { get; }
            }
        }
    }
}
