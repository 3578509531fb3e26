/*
 * Plans package changes by comparing the installed packages with the requested packages and their
 * resolved dependencies. The abstract base does the comparison, using an Id-based equality
 * comparer and a comparer on version. Installed packages come from the repository, and each one
 * gets a deploy mode from its type and from whether it is found in the destination. Requested
 * packages are resolved once through the dependency walker and cached in a property. Validate
 * reads that cached result directly, so GetRequestedResources must be called before Validate.
 * Validate turns resolution failures and downgrades into errors, and ordering puts each package
 * after those of its dependencies that are in the set.
 */
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Configuration;
using System.IO.Compression;

namespace Eldatix.CD.Manager.Planner
{
    public class PackageInstallationPlanner : AbstractInstallationPlanner<IInstallerPackage>
    {
        /// <summary>
        /// Name of the archive directory whose entries list the virtual folders used in the
        /// deployment check for packages that do not use a standalone subfolder.
        /// </summary>
        private const string Content = "content";
        private readonly PackageDependencyWalker _dependencyWalker;
        private readonly IApplicationSource _applicationSource;
        private readonly IPackageLocator _packageLocator;
        private readonly IPackageRepository _installedPackagesRepository;
        private readonly bool _repairMode;

        public PackageInstallationPlanner(
            IPackageRepository installedPackagesRepository,
            IApplicationSource applicationSource,
            GlobalConfiguration globalConfiguration,
            IPackageLocator packageLocator,
            bool repairMode)
            : base(new PackageComparer(),
                   new VersionComparer())
        {
            _packageLocator = packageLocator;
            _installedPackagesRepository = installedPackagesRepository;
            _applicationSource = applicationSource;
            _repairMode = repairMode;
            // The walker learns server mode through the nested ConfigurationProvider, which reads
            // the setting from the configuration each time it is asked.
            _dependencyWalker = new PackageDependencyWalker(_packageLocator, new ConfigurationProvider(globalConfiguration));
        }

        private class ConfigurationProvider : IConfigurationProvider
        {
            private readonly GlobalConfiguration _globalConfiguration;

            public ConfigurationProvider(GlobalConfiguration globalConfiguration)
            {
                _globalConfiguration = globalConfiguration;
            }

            public bool IsServerMode => _globalConfiguration.InstallerSettings.IsServerMode;
        }

        /// <summary>
        /// Identity ignores version, so two versions of the same Id count as one resource. Two
        /// nulls are equal and one null is not. A null package or a null Id hashes to 0.
        /// </summary>
        private class PackageComparer : IEqualityComparer<IInstallerPackage>
        {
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

                return x.Id == y.Id;
            }

            public int GetHashCode(IInstallerPackage obj)
            {
                return obj?.Id?.GetHashCode() ?? default(int);
            }
        }

        /// <summary>
        /// Equal versions, including two nulls, give 0. A null version sorts after any real one:
        /// with x having no version and y at 1.0, the result is 1.
        /// </summary>
        private class VersionComparer : IComparer<IInstallerPackage>
        {
            public int Compare(IInstallerPackage x, IInstallerPackage y)
            {
                if (x?.Version == y?.Version)
                {
                    return 0;
                }

                if (x?.Version == null)
                {
                    return 1;
                }

                if (y?.Version == null)
                {
                    return -1;
                }

                return x.Version.CompareTo(y.Version);
            }
        }

        /// <summary>
        /// Filled on the first call to GetRequestedPackagesWithDependencies and never cleared, so
        /// each planner instance resolves dependencies only once.
        /// </summary>
        protected PackageDependencyWalkerResult PackageDependencyWalkerResult { get; private set; }

        protected override IEnumerable<IInstallerPackage> GetInstalledResources()
        {
            // In repair mode the base sees an empty installed list, whatever the repository holds.
            if (_repairMode)
            {
                yield break;
            }

            IEnumerable<IPackageMetadata> packages = _installedPackagesRepository.GetPackages();
            foreach (IPackageMetadata package in packages)
            {
                DeployMode installerMode;
                if (package.PackageType == PackageType.PlatformRuntime)
                {
                    // Platform runtime packages are always treated as deployed in the destination.
                    installerMode = DeployMode.Module;
                }
                else if (ModuleDeployment.UseStandaloneSubfolderForPackage(package.PackageType))
                {
                    // For these types the check is made without opening the package archive.
                    installerMode = package.IsDeployedInDestination() ? DeployMode.Module : DeployMode.NugetOnly;
                }
                else
                {
                    // The stored package is opened as a zip so that its entries under the content
                    // directory can be passed to the deployment check. The using block disposes of
                    // the archive before the next package is read.
                    using (var stream = new ZipArchive(_installedPackagesRepository.GetPackageStream(package.Id, package.Version)))
                    {
                        string[] virtualFoldersForCurrentPackage = stream.GetEntriesInDirectory(Content).ToArray();
                        installerMode = package.IsDeployedInDestination(virtualFoldersForCurrentPackage) ? DeployMode.Module : DeployMode.NugetOnly;
                    }
                }

                // This is an iterator, so the repository is read only when the caller enumerates
                // the result.
                yield return package.ToInstallerPackage(installerMode);
            }
        }

        protected override IEnumerable<IInstallerPackage> GetRequestedResources()
        {
            return GetRequestedPackagesWithDependencies().Resources;
        }

        protected override bool IsAffectedResource(IInstallerPackage resource)
        {
            // The affected applications are fetched again on every call. A resource counts as
            // affected when at least one of its application Ids is among them, and a resource with
            // no applications is never affected.
            string[] affectedApps = _applicationSource.GetAffectedApplications()
                                                      .Select(x => x.Id)
                                                      .ToArray();

            return resource.Applications.Any(x => affectedApps.Contains(x));
        }

        protected override IEnumerable<IInstallerPackage> OrderResources(IEnumerable<IInstallerPackage> packages)
        {
            return new PackageDependencyWalkerOrderer(packages).Order();
        }

        protected override IEnumerable<Error> Validate(
            IInstallerPackage[] toInstall,
            IInstallerPackage[] toUninstall,
            ResourcePair[] toUpgrade,
            ResourcePair[] toDowngrade,
            ResourcePair[] unchanged)
        {
            // This throws if the cached result is still null, that is, if GetRequestedResources
            // has not been called on this instance.
            foreach (var resolveError in PackageDependencyWalkerResult.Errors)
            {
                // Only an empty, non-null list is reported as a missing package. A null list makes
                // the comparison null == false, which is false, so that case takes the
                // dependency-error branch.
                if (resolveError.Dependencies?.Any() == false)
                {
                    yield return new PackageNotFoundError(resolveError.ResourceId);
                }
                else
                {
                    yield return new ResolvePackageDependencyError(resolveError.ResourceId, resolveError.Dependencies);
                }
            }
            
            foreach (var pair in toDowngrade)
            {
                // The Id comes from the installed side and falls back to the requested side when
                // no installed package is set.
                string packageId = pair.Installed?.Id ?? pair.Requested?.Id;
                yield return new DowngradeError(packageId, pair.Installed?.Version, pair.Requested?.Version);
            }
        }

        private PackageDependencyWalkerResult GetRequestedPackagesWithDependencies()
        {
            if (PackageDependencyWalkerResult == null)
            {
                // Directly requested packages and the packages made from requested applications
                // are merged with Union, which drops repeats under the default equality of
                // IPackage.
                IEnumerable<IPackage> requestedPackages = _applicationSource.GetRequestedPackages()
                    .Union<IPackage>(_applicationSource.GetRequestedApplications().Select(x => x.ToPackage()));
                IEnumerable<IPackage> additionalPackages = _applicationSource.GetAdditionalRequestedPackages();
                PackageDependencyWalkerResult = _dependencyWalker.Walk(requestedPackages, additionalPackages, true);
            }

            return PackageDependencyWalkerResult;
        }

        /// <summary>
        /// Each package is written as "Id Version as DeployMode", for example "A 1.2.0 as Module",
        /// and each pair as "installed -&gt; requested". Each list goes to its own event.
        /// </summary>
        internal static void LogResult(Result result)
        {
            Func<IInstallerPackage, string> formatFunc = (pck) => $"{pck.Id} {pck.Version} as {pck.DeployMode}";

            string requestedList = string.Join(", ", result.GetRequested().Select(x => formatFunc(x)));
            string installedList = string.Join(", ", result.GetInstalled().Select(x => formatFunc(x)));
            string toInstallList = string.Join(", ", result.ToInstall.Select(x => formatFunc(x)));
            string toUninstallList = string.Join(", ", result.ToUninstall.Select(x => formatFunc(x)));
            string toDowngradeList = string.Join(", ", result.ToDowngrade.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));
            string toUpgradeList = string.Join(", ", result.ToUpgrade.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));
            string withoutChangeList = string.Join(", ", result.WithoutChange.Select(x => formatFunc(x.Installed) + " -> " + formatFunc(x.Requested)));

            string errorList = string.Join(", ", result.Errors.Select(x => x.CreateLogMessage()));

            Logging.ManagerEventSource.Log.LogRequestedPackages(requestedList);
            Logging.ManagerEventSource.Log.LogInstalledPackages(installedList);
            Logging.ManagerEventSource.Log.LogPackagesToInstall(toInstallList);
            Logging.ManagerEventSource.Log.LogPackagesToUninstall(toUninstallList);
            Logging.ManagerEventSource.Log.LogPackagesToUpgrade(toUpgradeList);
            Logging.ManagerEventSource.Log.LogPackagesToDowngrade(toDowngradeList);
            Logging.ManagerEventSource.Log.LogPackagesWithoutChange(withoutChangeList);
            Logging.ManagerEventSource.Log.LogPackagesErrors(errorList);
        }

        /// <summary>
        /// Orders packages depth-first so that each package follows those of its dependencies that
        /// are in the set. It works on a private copy, which it empties as packages move to the
        /// ordered list.
        /// </summary>
        private class PackageDependencyWalkerOrderer
        {
            private readonly List<IInstallerPackage> _resources;
            private readonly List<IInstallerPackage> _orderedResources;

            public PackageDependencyWalkerOrderer(IEnumerable<IInstallerPackage> resources)
            {
                _resources = new List<IInstallerPackage>(resources);
                _orderedResources = new List<IInstallerPackage>();
            }

            public IEnumerable<IInstallerPackage> Order()
            {
                // The first remaining package is walked each time. Whatever that walk places is
                // removed from _resources, so each pass starts from a package that has not yet
                // been placed.
                while (_resources.Any())
                {
                    Walk(_resources.First());
                }

                return _orderedResources;
            }

            private void Walk(IInstallerPackage resource)
            {
                // Dependencies are placed before the package itself. A dependency whose Id is not
                // in the remaining set, whether absent or already placed, is skipped. With A
                // depending on B and both present, Walk(A) places B first and then A.
                foreach (var dependency in GetDependecies(resource))
                {
                    var trans = _resources.FirstOrDefault(x => object.Equals(x.Id, dependency.Id));

                    if (!object.Equals(trans, null))
                    {
                        Walk(trans);
                    }
                }

                // The package is looked up again by Id, because recursion may already have placed
                // it. In that case nothing is added a second time.
                var current = _resources.FirstOrDefault(x => object.Equals(x.Id, resource.Id));
                if (object.Equals(current, null))
                {
                    return;
                }

                _resources.Remove(current);

                _orderedResources.Add(current);
            }

            private IEnumerable<IDependency> GetDependecies(IInstallerPackage resource)
            {
                // A package whose Dependencies is null is treated as having no dependencies.
                if (resource.Dependencies == null)
                {
                    yield break;
                }

                foreach (var dependency in resource.Dependencies)
                {
                    yield return dependency;
                }
            }
        }

        /// <summary>
        /// Reported for each pair the base classifies as a downgrade, for example "Downgrade A 2.0
        /// -&gt; 1.0".
        /// </summary>
        public class DowngradeError : Error
        {
            internal DowngradeError(string packageId, Version fromVersion, Version toVersion)
            {
                PackageId = packageId;
                FromVersion = fromVersion;
                ToVersion = toVersion;
            }

            public Version FromVersion { private set; get; }

            public Version ToVersion { private set; get; }

            public override string ErrorTypeMessage => Localization.LocalizedStrings.DowngradePackages;

            internal override string CreateLogMessage()
            {
                return $"Downgrade {PackageId} {FromVersion} -> {ToVersion}";
            }
        }

        /// <summary>
        /// Reported when a package resolves but some of its dependencies do not. The log message
        /// lists the minimum and maximum version of each dependency.
        /// </summary>
        public class ResolvePackageDependencyError : Error
        {
            internal ResolvePackageDependencyError(string packageId, IDependency[] dependencies)
            {
                PackageId = packageId;
                Dependencies = dependencies;
            }

            public IDependency[] Dependencies { get; }

            public override string ErrorTypeMessage => Localization.LocalizedStrings.MissingPackages;

            internal override string CreateLogMessage()
            {
                string dependencyList = string.Join(", ", Dependencies.Select(x => $"min: {x.MinVersion} max: {x.MaxVersion}"));
                return $"Resolve dependency failed - {PackageId}: {dependencyList}";
            }
        }

        /// <summary>
        /// Reported when the walker gives an empty dependency list for a resource.
        /// </summary>
        public class PackageNotFoundError : Error
        {
            internal PackageNotFoundError(string packageId)
            {
                PackageId = packageId;
            }

            public override string ErrorTypeMessage => Localization.LocalizedStrings.MissingPackages;

            internal override string CreateLogMessage()
            {
                return $"Package {PackageId} not found";
            }
        }
    }
}
