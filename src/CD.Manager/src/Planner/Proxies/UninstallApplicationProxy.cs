/*
 * Wraps another IApplicationSource to plan removing one application chosen by id, forwarding the
 * other members unchanged. Requested applications are the installed ones other than the target,
 * each marked Installed and passed to the optional init callback; only after all of them have been
 * enumerated is the target looked up, validated and marked ToBeRemoved, and it is never yielded
 * itself. Requested packages are the installed packages of those remaining applications, without
 * duplicates. DownloadFailed from the wrapped source is re-raised with this proxy as sender.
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
    public class UninstallApplicationProxy : IApplicationSource
    {
        private readonly string _applicationId;
        /// <summary>
        /// Optional; when null, no extra initialisation is done for the applications handed out.
        /// </summary>
        private readonly Action<ApplicationInfoProvider> _initAppInfoProvider;
        private readonly IApplicationSource _applicationSource;

        public UninstallApplicationProxy(IApplicationSource applicationSource, string applicationId) : this(applicationSource, applicationId, initAppInfoProvider: null)
        {
        }

        public UninstallApplicationProxy(IApplicationSource applicationSource, string applicationId, Action<ApplicationInfoProvider> initAppInfoProvider)
        {
            _applicationSource = applicationSource;
            _applicationId = applicationId;
            _initAppInfoProvider = initAppInfoProvider;
            // The wrapped source keeps a reference to this proxy through the handler, which is
            // never removed.
            _applicationSource.DownloadFailed += (sender, exception) => OnDownloadFailed(exception);
        }

        public IEnumerable<IPackage> GetRequestedPackages()
        {
            // Uses the filtered list directly rather than GetRequestedApplications, so no states
            // are set, the callback is not run and the target is not checked here.
            var appinfo = GetInstalledApplications();
            var pack=appinfo.GetApplicationPackages(x => x.GetInstalledPackages());
            return pack.Distinct(new PackageComparer());
        }

        public IEnumerable<IPackage> GetAdditionalRequestedPackages()
        {
            return _applicationSource.GetAdditionalRequestedPackages();
        }

        public IEnumerable<ApplicationInfoProvider> GetRequestedApplications()
        {
            // Runs lazily: the target is looked up and marked only when the caller enumerates to
            // the end, and a missing or not-installed target throws after every other application
            // has already been yielded.
            foreach (var application in GetInstalledApplications())
            {
                application.SetInstallationState(ApplicationInstallationState.Installed);
                _initAppInfoProvider?.Invoke(application);
                yield return application;
            }

            var applicationToUninstall = GetApplicationToUninstall();
            // Marked but not yielded, so the uninstalled application is left out of the requested
            // set.
            applicationToUninstall.SetInstallationState(ApplicationInstallationState.ToBeRemoved);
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
            // The id match ignores case, so "App" and "app" both exclude the same application.
            return Applications.Where(x => x.IsInstalled && !HasId(x, _applicationId));
        }

        private ApplicationInfoProvider GetApplicationToUninstall()
        {
            // If several ids differ only in case, the first match is taken.
            var applicationToUninstall = Applications.FirstOrDefault(x => HasId(x, _applicationId));
            if (applicationToUninstall == null)
            {
                throw new InstallationPlannerException($"Application {_applicationId} does not exist");
            }

            if (!applicationToUninstall.IsInstalled)
            {
                throw new InstallationPlannerException($"Application {_applicationId} is not installed");
            }

            // The callback runs only after both checks pass.
            _initAppInfoProvider?.Invoke(applicationToUninstall);

            return applicationToUninstall;
        }

        private static bool HasId(ApplicationInfoProvider application, string applicationId)
        {
            return string.Equals(application.Id, applicationId, StringComparison.InvariantCultureIgnoreCase);
        }

        public event EventHandler<Exception> DownloadFailed;

        protected virtual void OnDownloadFailed(Exception e)
        {
            DownloadFailed?.Invoke(this, e);
        }
    }
}
