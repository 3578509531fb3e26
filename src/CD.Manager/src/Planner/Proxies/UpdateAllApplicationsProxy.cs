/*
 * Wraps another IApplicationSource to plan an update of every installed application, forwarding
 * the other members unchanged. Each installed application is checked for downgrade and platform
 * validity, marked ToBeUpgraded when a newer version is available or Installed otherwise, passed
 * to the optional callback and yielded. Requested packages are the selected packages of these
 * applications without duplicates, so the same checks and state changes run while packages are
 * produced. Download failures from the wrapped source are re-raised with this proxy as sender.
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
    public class UpdateAllApplicationsProxy : IApplicationSource
    {
        private readonly IApplicationSource _applicationSource;
        private readonly Action<ApplicationInfoProvider> _initAppInfoProvider;

        public event EventHandler<Exception> DownloadFailed;

        public UpdateAllApplicationsProxy(IApplicationSource applicationSource) : this(applicationSource, initAppInfoProvider: null)
        {
        }

        public UpdateAllApplicationsProxy(IApplicationSource applicationSource, Action<ApplicationInfoProvider> initAppInfoProvider)
        {
            _applicationSource = applicationSource;
            _initAppInfoProvider = initAppInfoProvider;
            // The wrapped source holds this proxy through the handler for as long as it lives.
            _applicationSource.DownloadFailed += (sender, exception) => OnDownloadFailed(exception);
        }

        public IEnumerable<IPackage> GetRequestedPackages()
        {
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
            // Runs lazily per item: the first failing application throws after earlier ones were
            // already marked and yielded, e.g. installed 2.0 with available 1.5 stops the
            // enumeration there.
            foreach (var application in Applications.Where(x => x.IsInstalled))
            {
                if (application.InstalledVersion > application.Version)
                {
                    throw new InstallationPlannerException($"Application {application.Id} is going to be downgraded ({application.InstalledVersion} -> {application.Version})");
                }

                if (!application.PlatformValidation.Validate())
                {

                    // Each validation item's text is joined, giving a message such as "MyApp: 'a,
                    // b'.".
                    var message =  string.Join(", ", application.PlatformValidation);
                    throw new InstallationPlannerException(application.Id +": '"+message+"'.");
                }

                // Installed 1.2 with available 1.3 gives ToBeUpgraded; equal versions give
                // Installed, since greater was rejected above.
                var state = application.InstalledVersion < application.Version ? ApplicationInstallationState.ToBeUpgraded : ApplicationInstallationState.Installed;
                application.SetInstallationState(state);
                _initAppInfoProvider?.Invoke(application);
                yield return application;
            }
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

        protected virtual void OnDownloadFailed(Exception e)
        {
            DownloadFailed?.Invoke(this, e);
        }
    }
}
