/*
 * Wraps another IApplicationSource to plan upgrading one application chosen by id, leaving every
 * other installed application as it is and forwarding the remaining members unchanged. Requested
 * applications are the other installed ones marked Installed, followed by the target once it
 * passes existence, installation, downgrade and platform checks, marked ToBeUpgraded when a newer
 * version is available and Installed otherwise. The optional init callback runs only for the
 * target, never for the other applications. Requested packages are the selected packages of all
 * requested applications without duplicates, and download failures from the wrapped source are
 * re-raised with this proxy as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;

namespace Eldatix.CD.Manager.Planner.Proxies
{
    public class UpgradeApplicationProxy : IApplicationSource
    {

        private readonly string _applicationId;
        private readonly Action<ApplicationInfoProvider> _initAppInfoProvider;
        private readonly IApplicationSource _applicationSource;

        public event EventHandler<Exception> DownloadFailed;

        public UpgradeApplicationProxy(IApplicationSource applicationSource, string applicationId) : this(applicationSource, applicationId, initAppInfoProvider: null)
        {
        }

        public UpgradeApplicationProxy(IApplicationSource applicationSource, string applicationId, Action<ApplicationInfoProvider> initAppInfoProvider)
        {
            _applicationSource = applicationSource;
            _applicationId = applicationId;
            _initAppInfoProvider = initAppInfoProvider;
            // The handler keeps this proxy reachable from the wrapped source and is never removed.
            _applicationSource.DownloadFailed += (sender, exception) => OnDownloadFailed(exception);
        }

        public IEnumerable<IPackage> GetRequestedPackages()
        {
            // Reuses GetRequestedApplications, so the target's checks run while producing
            // packages; the target's packages come from its new manifest.
            var requestedApplications = GetRequestedApplications();
            var pack = requestedApplications.GetApplicationPackages(x => x.GetSelectedPackages());
            return pack.Distinct(new PackageComparer());
        }

        public IEnumerable<IPackage> GetAdditionalRequestedPackages()
        {
            return _applicationSource.GetAdditionalRequestedPackages();
        }

        public IEnumerable<ApplicationInfoProvider> GetRequestedApplications()
        {
            // Lazy: the other applications are marked and yielded before the target is checked, so
            // a bad target throws only after those states were already set.
            foreach (var application in GetInstalledApplications())
            {
                application.SetInstallationState(ApplicationInstallationState.Installed);
                yield return application;
            }

            var applicationToUpgrade = GetApplicationToUpgrade();
            // Installed 1.2 with available 1.3 gives ToBeUpgraded; equal versions give Installed,
            // since a higher installed version was rejected in GetApplicationToUpgrade.
            var state = (applicationToUpgrade.InstalledVersion < applicationToUpgrade.Version) ?
                ApplicationInstallationState.ToBeUpgraded : ApplicationInstallationState.Installed;
            applicationToUpgrade.SetInstallationState(state);
            yield return applicationToUpgrade;
        }

        public IEnumerable<ApplicationInfoProvider> Applications => _applicationSource.Applications;

        public IEnumerable<ApplicationInfoProvider> GetAffectedApplications()
        {
            return _applicationSource.GetAffectedApplications();
        }

        public System.Threading.Tasks.Task InitializeApplicationInfoProviders()
        {
            return _applicationSource.InitializeApplicationInfoProviders();
        }

        private IEnumerable<ApplicationInfoProvider> GetInstalledApplications()
        {
            // Ignores case when leaving out the target, matching the lookup in
            // GetApplicationToUpgrade.
            return Applications.Where(x => x.IsInstalled && !HasId(x, _applicationId));
        }

        private ApplicationInfoProvider GetApplicationToUpgrade()
        {
            // Ids differing only in case match; the first such application is chosen.
            var applicationToUpgrade = Applications.FirstOrDefault(x => HasId(x, _applicationId));
            if (applicationToUpgrade == null)
            {
                throw new InstallationPlannerException($"Application {_applicationId} does not exist");
            }

            if (!applicationToUpgrade.IsInstalled)
            {
                throw new InstallationPlannerException($"Application {_applicationId} is not installed");
            }

            // Checks run in this order and the first failure throws, so a missing application
            // never reaches the version or platform checks.
            if (applicationToUpgrade.InstalledVersion > applicationToUpgrade.Version)
            {
                throw new InstallationPlannerException($"Application {applicationToUpgrade.Id} is going to be downgraded ({applicationToUpgrade.InstalledVersion} -> {applicationToUpgrade.Version})");
            }

            if (!applicationToUpgrade.PlatformValidation.Validate())
            {
                var message = string.Join(", ", applicationToUpgrade.PlatformValidation);
                // Uses the id as the caller passed it, e.g. "myapp: 'a, b'.", even if the
                // application's own id differs in case.
                throw new InstallationPlannerException(_applicationId + ": '" + message + "'.");
            }

            // The callback runs only for a target that passed every check.
            _initAppInfoProvider?.Invoke(applicationToUpgrade);

            return applicationToUpgrade;
        }

        private static bool HasId(ApplicationInfoProvider application, string applicationId)
        {
            return string.Equals(application.Id, applicationId, StringComparison.InvariantCultureIgnoreCase);
        }

        protected virtual void OnDownloadFailed(Exception e)
        {
            DownloadFailed?.Invoke(this, e);
        }
    }
}
