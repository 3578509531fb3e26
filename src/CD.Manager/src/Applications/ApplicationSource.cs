/*
 * Builds the list of applications the manager offers by joining packages from an installation
 * source with packages already installed. InitializeApplicationInfoProviders must run first: it
 * downloads the latest application packages into the local cache, turns each download outcome into
 * a PackageState, and merges these with the installed repository into ApplicationInfoProvider
 * objects held in one list. The query methods then filter that list by installation state or
 * gather packages from the requested applications. Errors while downloading or reading manifests
 * are logged and become a DownloadError state or a null manifest rather than being thrown, and
 * download failures are also reported through DownloadFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Contract.Application;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Common;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Verification.Exceptions;

namespace Eldatix.CD.Manager.Applications
{
    public class ApplicationSource : IApplicationSource
    {
        private readonly InstallationSource _installationSource;
        private readonly IPackageRepository _installedPackagesRepository;
        private readonly InstalledApplicationsRepository _installedApplicationsRepository;
        private readonly IInstallUiFactory _installUiFactory;
        /// <summary>
        /// Null until InitializeApplicationInfoProviders assigns it, so Applications and every
        /// filter built on it need that call first; each call replaces the whole list.
        /// </summary>
        private List<ApplicationInfoProvider> _applicationInfoProviders;

        /// <summary>
        /// May be null; a null value makes downloads take the parallel path.
        /// </summary>
        private readonly IInstallerSettings _installerSettings;

        /// <summary>
        /// Within this class it is raised only through OnDownloadFailed, at most once per
        /// InitializeApplicationInfoProviders call.
        /// </summary>
        public event EventHandler<Exception> DownloadFailed;

        public ApplicationSource(
            InstallationSource installationSource,
            IPackageRepository installedPackagesRepository,
            InstalledApplicationsRepository installedApplicationsRepository,
            IInstallUiFactory installUiFactory,
            IInstallerSettings installerSettings
        )
        {
            _installationSource         = installationSource;
            _installedPackagesRepository = installedPackagesRepository;
            _installedApplicationsRepository = installedApplicationsRepository;
            _installUiFactory = installUiFactory;
            _installerSettings = installerSettings;
        }

        /// <summary>
        /// Results go into a local list first, so the catch block can still build providers from
        /// whatever was gathered before the failure; if the download step itself threw, the list is
        /// empty and only installed applications are listed. errorReported keeps the finally block
        /// from raising a second event after the catch has already reported one.
        /// </summary>
        public async Task InitializeApplicationInfoProviders()
        {
            var packageDownloadResults = new List<PackageDownloadResult>();
            var errorReported          = false;

            try
            {
                var downloadResults = await DownloadLatestApplicationPackages();
                packageDownloadResults.AddRange(downloadResults);

                _applicationInfoProviders = GetApplicationInfoProviders(packageDownloadResults).ToList();
            }
            catch (Exception e)
            {
                OnDownloadFailed(e);
                errorReported = true;

                // still show applications available on local package cache
                _applicationInfoProviders = GetApplicationInfoProviders(packageDownloadResults).ToList();
            }
            finally
            {
                if (!errorReported)
                {
                    // When the batch as a whole succeeded, per-package failures are still
                    // reported, but only the first one found, as a single event.
                    var packageDownloadError = packageDownloadResults.FirstOrDefault(x => x.Exception != null)?.Exception;

                    if (packageDownloadError != null)
                    {
                        OnDownloadFailed(packageDownloadError);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a deferred query: the PackageDownloadResult objects are created when the caller
        /// enumerates it, by which point every task has finished.
        /// </summary>
        private async Task<IEnumerable<PackageDownloadResult>> DownloadLatestApplicationPackages()
        {
            var localCacheRepository = PackageRepository.FromLocalPath(
                _installationSource.LocalRepositoryCache);

            // ToList calls DownloadPackageIfNotExistsAsync for every latest application here, so
            // each entry's task exists before anything below awaits it; an exception from
            // GetLatestApplications itself is not caught in this method.
            var packageDownloadEntries = _installationSource
                .GetLatestApplications()
                .Select(
                    x => new
                    {
                        Id  = x.Id,
                        Version = x.Version,
                        Task = DownloadPackageIfNotExistsAsync(x, localCacheRepository)
                    }
                )
                .ToList();

            try
            {
                // Sequential mode awaits the tasks one by one in list order, catching each failure
                // so that one broken package does not stop the waits on the rest; otherwise
                // Task.WhenAll waits for all of them and rethrows a failure, which the outer catch
                // discards.
                if (_installerSettings?.SequentialPackageDownload == true)
                {
                    // wait until all downloads are complete
                    foreach (var packageDownloadEntry in packageDownloadEntries)
                    {
                        try { await packageDownloadEntry.Task; } 
                        catch 
                        { 
                            // no-op here, because info is stored in packageDownloadEntry
                        }
                    }
                }
                else
                {
                    await Task.WhenAll(packageDownloadEntries.Select(x => x.Task));
                }
            }
            catch {/* exceptions are stored inside download tasks */ }

            // Exception is the task's AggregateException, or null for a task that succeeded or was
            // canceled; GetPackageState maps the same task to a state.
            return packageDownloadEntries
                   .Select(
                       x => new PackageDownloadResult
                       {
                           PackageId      = x.Id,
                           PackageVersion = x.Version,
                           State          = GetPackageState(x.Task),
                           Exception      = x.Task.Exception
                       }
                   );
        }

        /// <summary>
        /// If the existence check throws, the error is ignored and the package is downloaded
        /// anyway; the download is identified only by file name and size and runs with
        /// CancellationToken.None.
        /// </summary>
        private async Task DownloadPackageIfNotExistsAsync(IPackageMetadata packageMetadata, PackageRepository packageRepository)
        {
            try
            {
                if (packageRepository.Exists(packageMetadata.Id, packageMetadata.Version))
                {
                    return;
                }
            }
            catch
            {
                // ignored
            }

            await _installationSource
                .DownloadPackageAsync(
                    packageMetadata.FileName,
                    packageMetadata.FileSize,
                    CancellationToken.None
                );
        }

        public IEnumerable<ApplicationInfoProvider> Applications
        {
            get { return _applicationInfoProviders; }
        }

        /// <summary>
        /// Two packages are equal when their Id strings match exactly (ordinal, case-sensitive),
        /// whatever their versions; two null Ids count as equal and hash to 0.
        /// </summary>
        private class PackageEqualityComparer : IEqualityComparer<IPackage>
        {
            public bool Equals(IPackage x, IPackage y)
            {
                return string.Equals(x?.Id, y?.Id);
            }

            public int GetHashCode(IPackage obj)
            {
                return obj.Id?.GetHashCode() ?? 0;
            }
        }

        /// <summary>
        /// Collects the selected packages of every requested application through the
        /// GetApplicationPackages extension.
        /// </summary>
        public IEnumerable<IPackage> GetRequestedPackages()
        {
            return GetRequestedApplications().GetApplicationPackages(app => app.GetSelectedPackages());
        }

        /// <summary>
        /// Example: if the requested applications offer packages A, B and C and only B is selected,
        /// the result is A and C. Except uses set semantics with the Id comparer, so duplicates
        /// among the available packages also collapse to one per Id.
        /// </summary>
        public IEnumerable<IPackage> GetAdditionalRequestedPackages()
        {
            var comparer = new PackageEqualityComparer();

            var requestedPackages = GetRequestedPackages();

            var allPackages = GetRequestedApplications().GetApplicationPackages(app => app.GetAllAvailablePackages());

            // but exclude package if it is explicitly requested too (regardless of validity)
            return allPackages.Except(requestedPackages, comparer);
        }

        /// <summary>
        /// Keeps applications that are present or will be present after the change: installed, to
        /// be installed, modified or upgraded. Unlike GetAffectedApplications it includes Installed
        /// and leaves out ToBeRemoved.
        /// </summary>
        public IEnumerable<ApplicationInfoProvider> GetRequestedApplications()
        {
            return Applications.Where(x => x.InstallationState == ApplicationInstallationState.Installed
                                           || x.InstallationState == ApplicationInstallationState.ToBeInstalled
                                           || x.InstallationState == ApplicationInstallationState.ToBeModified
                                           || x.InstallationState == ApplicationInstallationState.ToBeUpgraded
                                    );
        }

        /// <summary>
        /// Builds providers in two passes that share processedAppIds: first every downloaded
        /// package without an exception, then installed applications the first pass did not cover.
        /// Ids are matched without versions, so an installed application with the same Id as a
        /// downloaded one is not listed again in the second pass.
        /// </summary>
        private IEnumerable<ApplicationInfoProvider> GetApplicationInfoProviders(List<PackageDownloadResult> packageDownloadResults)
        {
            var processedAppIds = new HashSet<string>();
            var installedApplications = _installedPackagesRepository.GetLatestApplications().ToList();

            var allAliases = new List<string>();

            var applicationInfoProviders = new List<ApplicationInfoProvider>();
            var localCacheRepository     = PackageRepository.FromLocalPath(_installationSource.LocalRepositoryCache);

            // 1. latest applications available on network resource, downloaded within this install process
            foreach (var downloadedApp in packageDownloadResults.Where(x => x.Exception == null))
            {
                // The filter above drops failed downloads but lets a canceled task through, and
                // its recorded state is already DownloadError.
                processedAppIds.Add(downloadedApp.PackageId);

                // missing package related to listed application
                var state = localCacheRepository.Exists(downloadedApp.PackageId, downloadedApp.PackageVersion)
                    ? GetPackageState(packageDownloadResults, downloadedApp.PackageId, downloadedApp.PackageVersion)
                    : PackageState.DownloadError;

                // A manifest that cannot be read from the installation source keeps the entry in
                // the list but marks it DownloadError.
                var packageManifest = FindManifest(
                    downloadedApp.PackageId,
                    downloadedApp.PackageVersion
                );

                if (packageManifest == null)
                {
                    state = PackageState.DownloadError;
                }

                // Aliases come from the manifest in the local cache and exclude the package's own
                // Id; they widen the search for an installed counterpart, which may be installed
                // under one of these other Ids.
                var packageAliases = GetPackageAliases(localCacheRepository, downloadedApp.PackageId, downloadedApp.PackageVersion);

                var applicationIdsForFindingLocalManifest = new List<string>();
                applicationIdsForFindingLocalManifest.Add(downloadedApp.PackageId);
                applicationIdsForFindingLocalManifest.AddRange(packageAliases);
                allAliases.AddRange(packageAliases);

                // isInstalled is true when any of those Ids is installed, even if no manifest
                // could be loaded for it.
                var localManifest = GetManifestOfInstalledApplication(installedApplications, applicationIdsForFindingLocalManifest, out var isInstalled);

                // repository package exists physically but can not be mounted
                if (localManifest == null)
                {
                    if (isInstalled)
                    {
                        state = PackageState.DownloadError;
                    }
                }
                else
                {
                    // Records the installed counterpart's Id, which may be an alias, so the second
                    // pass does not list it again.
                    processedAppIds.Add(localManifest.Id);
                }

                var applicationInfoProvider = new ApplicationInfoProvider
                (
                    downloadedApp.PackageId,
                    downloadedApp.PackageVersion,
                    packageManifest,
                    localManifest,
                    localCacheRepository,
                    _installedApplicationsRepository,
                    state,
                    _installUiFactory
                );

                applicationInfoProviders.Add(applicationInfoProvider);
            }

            // 2. latest applications that exist on client machine, but their newer counterpart is not available anymore
            foreach (var application in installedApplications)
            {
                if (processedAppIds.Contains(application.Id))
                {
                    continue; // processed already
                }

                processedAppIds.Add(application.Id);

                // Installed applications without a downloaded counterpart can only be uninstalled;
                // if their package is missing from the installed repository they are marked
                // DownloadError.
                var state = _installedPackagesRepository.Exists(application.Id, application.Version)
                    ? PackageState.ValidSupportsOnlyUninstallation
                    : PackageState.DownloadError; // missing package related to installed application

                var manifest = FindLocalManifest(application.Id, application.Version);

                // repository package exists physically but can not be mounted
                if (manifest == null)
                {
                    state = PackageState.DownloadError;
                }

                // The same manifest serves as both the source and the local manifest, and the
                // installed repository takes the place of the cache repository.
                var applicationInfoProvider = new ApplicationInfoProvider
                (
                    application.Id,
                    application.Version,
                    manifest,
                    manifest,
                    _installedPackagesRepository,
                    _installedApplicationsRepository,
                    state,
                    _installUiFactory
                );

                applicationInfoProviders.Add(applicationInfoProvider);
            }

            // Deferred filter applied after both passes: drops any provider whose Id is an alias
            // declared by a downloaded package; e.g. if package B lists alias A, a separate A
            // entry is removed and only B remains.
            return applicationInfoProviders
                        .Where(x => !allAliases.Contains(x.Id));
        }

        /// <summary>
        /// Tries each candidate Id in order and returns the first installed one whose local
        /// manifest loads; an Id that is installed but whose manifest fails still sets isInstalled,
        /// and the search moves on. With no match the result is null.
        /// </summary>
        private ApplicationManifest GetManifestOfInstalledApplication
        (
            List<IPackageMetadata> installedApplications,
            IEnumerable<string> applicationIds,
            out bool isInstalled
        )
        {
            isInstalled = false;
            foreach (var applicationId in applicationIds)
            {
                var installedApplication = installedApplications.FirstOrDefault(x => x.Id == applicationId);

                ApplicationManifest localManifest = null;

                if (installedApplication != null)
                {
                    isInstalled = true;
                    localManifest = FindLocalManifest(installedApplication.Id, installedApplication.Version);
                }

                if (localManifest != null)
                {
                    return localManifest;
                }
            }

            return null;
        }

        // Filter applications by package to be installed, upgraded or removed
        public IEnumerable<ApplicationInfoProvider> GetAffectedApplications()
        {
            return Applications.Where(
                x => x.InstallationState == ApplicationInstallationState.ToBeInstalled
                     || x.InstallationState == ApplicationInstallationState.ToBeModified
                     || x.InstallationState == ApplicationInstallationState.ToBeRemoved
                     || x.InstallationState == ApplicationInstallationState.ToBeUpgraded
            );
        }

        /// <summary>
        /// Any exception while reading the manifest from the installation source is logged with the
        /// Id and version and turns into null.
        /// </summary>
        private ApplicationManifest FindManifest(string applicationId, Version applicationVersion)
        {
            try
            {
                return _installationSource.FindManifest<ApplicationManifest>(applicationId, applicationVersion);
            }
            catch (Exception e)
            {
                ManagerEventSource.Log.GetApplicationMetadataError(
                    $"{applicationId} {applicationVersion}",
                    e.ToString()
                );
            }

            return null;
        }

        /// <summary>
        /// Reads from the installed repository and overwrites the manifest's Id with the requested
        /// Id, so callers see the Id they searched for. A null manifest makes that assignment
        /// throw, and like any other error it is logged and gives null.
        /// </summary>
        private ApplicationManifest FindLocalManifest(string applicationId, Version applicationVersion)
        {
            try
            {
                var localManifest = _installedPackagesRepository.FindManifest<ApplicationManifest>(applicationId,
                    applicationVersion);

                localManifest.Id = applicationId;

                return localManifest;
            }
            catch (Exception e)
            {
                ManagerEventSource.Log.GetApplicationMetadataError(
                    $"{applicationId} {applicationVersion}",
                    e.ToString()
                );
            }

            return null;
        }

        /// <summary>
        /// Reads the manifest stream from the given repository and returns its aliases minus the
        /// exact package Id. A null manifest gives an empty sequence; a null alias collection makes
        /// Where throw, which the catch logs and also turns into an empty sequence.
        /// </summary>
        private IEnumerable<string> GetPackageAliases(PackageRepository repository, string applicationId, Version applicationVersion)
        {
            try
            {
                using(var manifestStream = repository.FindManifestStream(applicationId, applicationVersion))
                {
                    var manifest = ModuleScripts.ManifestFactory.FromStream(manifestStream);

                    return manifest?.PackageAliases.Where(x => !string.Equals(x, applicationId)) 
                        ?? Enumerable.Empty<string>();
                }
            }
            catch (Exception e)
            {
                ManagerEventSource.Log.GetApplicationMetadataError
                (
                    $"{applicationId} {applicationVersion}",
                    e.ToString()
                );

                return Enumerable.Empty<string>();
            }
        }

        private class PackageDownloadResult
        {
            public string PackageId;
            public Version PackageVersion;
            public PackageState State;
            public Exception Exception;
        }

        /// <summary>
        /// Finds the recorded state by Id and version, with Version compared by value; an entry
        /// that is not found counts as DownloadError.
        /// </summary>
        private PackageState GetPackageState
        (
            List<PackageDownloadResult> packageDownloadResults,
            string packageId,
            Version packageVersion
        )
        {
            var downloadResult = packageDownloadResults
                .FirstOrDefault(x => x.PackageId == packageId && x.PackageVersion == packageVersion);

            return downloadResult?.State ?? PackageState.DownloadError;
        }

        /// <summary>
        /// Signature failures take precedence over generic errors, and InvalidSignature over
        /// SignatureValidationError; only the direct inner exceptions of the task's
        /// AggregateException are checked. Example: inner exceptions IOException and
        /// InvalidSignatureException give InvalidSignature, while a canceled task or one holding
        /// only IOException gives DownloadError.
        /// </summary>
        private static PackageState GetPackageState(Task task)
        {
            if (task.Exception?.InnerExceptions?.Any(x => x is InvalidSignatureException) == true)
            {
                return PackageState.InvalidSignature;
            }

            if (task.Exception?.InnerExceptions?.Any(x => x is SignatureValidationException) == true)
            {
                return PackageState.SignatureValidationError;
            }

            if (task.IsCanceled || task.Exception != null)
            {
                return PackageState.DownloadError;
            }

            return PackageState.Valid;
        }

        /// <summary>
        /// Logs the full exception text, then raises DownloadFailed with a new exception that
        /// carries the localized failure message and holds the original as its inner exception;
        /// subclasses may override this.
        /// </summary>
        protected virtual void OnDownloadFailed(Exception e)
        {
            ManagerEventSource.Log.DownloadingLatestAppsFailed(e.ToString());

            DownloadFailed?.Invoke(
                this,
                new Exception(Localization.LocalizedStrings.APS_Download_LatestApps_Failed, e)
            );
        }
    }
}
