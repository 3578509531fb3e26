/*
 * Runs a package plan, then a resource plan built from the packages that plan requests, and keeps
 * both results together with their combined errors. Both planners share one package locator and
 * the repair-mode flag, so the flag has to be set before planning. The result properties run Plan
 * on first access, and most Is and WillBe queries read the package result, so reading them can
 * trigger planning. After planning, the SQL server filter can replace the package result with a
 * narrowed copy.
 */
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Manager.Planner
{
    public class InstallationPlanner
    {
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly InstallationSource _installationSource;
        private readonly IPackageRepository _installedPackagesRepository;
        private readonly IApplicationSource _applicationSource;
        private readonly InstalledApplicationsRepository _installedApplicationsRepository;
        private readonly InstalledResourcesRepository _installedResourcesRepository;

        private AbstractInstallationPlanner<IInstallerPackage>.Result _packagePlannerResult;
        private AbstractInstallationPlanner<Resource>.Result _resourcePlannerResult;


        public InstallationPlanner(GlobalConfiguration globalConfiguration, InstallationSource installationSource, IApplicationSource applicationSource,
            InstalledApplicationsRepository installedApplicationsRepository, InstalledResourcesRepository installedResourcesRepository)
        {
            _globalConfiguration = globalConfiguration;
            _installationSource = installationSource;
            _applicationSource = applicationSource;
            _installedApplicationsRepository = installedApplicationsRepository;
            _installedResourcesRepository = installedResourcesRepository;
            // Installed packages come from a repository in the local application data folder
            // rather than from the constructor arguments.
            _installedPackagesRepository = PackageRepository.FromLocalPath(PlatformFoldersHelper.GetDataFolder(PlatformFolders.LocalApplicationData));

            Errors = new List<Error>();
        }

        public bool Plan()
        {
            // Cleared first so a repeated Plan call does not keep errors from an earlier run.
            Errors.Clear();

            // One locator serves both planners and is built with IsRepairMode, which is why the
            // flag must be set before this call.
            var packageLocator = PackageLocatorFactory.Default.Get(_installationSource, _installedPackagesRepository, IsRepairMode);

            var packagePlanner = new PackageInstallationPlanner(_installedPackagesRepository, _applicationSource, _globalConfiguration, packageLocator, IsRepairMode);
            _packagePlannerResult = packagePlanner.Plan();

            // The resource plan takes every package the package plan requests, including unchanged
            // ones, so it has to run after the package plan.
            var resourcePlanner = new ResourceInstallationPlanner(_installedResourcesRepository, _installedPackagesRepository, packageLocator, _packagePlannerResult.GetRequested(), IsRepairMode);
            _resourcePlannerResult = resourcePlanner.Plan();

            Errors.AddRange(_packagePlannerResult.Errors);
            Errors.AddRange(_resourcePlannerResult.Errors);

            LogResults();

            // Errors from either planner make the whole plan fail.
            return _packagePlannerResult.Success && _resourcePlannerResult.Success;
        }

        private void LogResults()
        {
            PackageInstallationPlanner.LogResult(_packagePlannerResult);
            ResourceInstallationPlanner.LogResult(_resourcePlannerResult);
        }

        /// <summary>
        /// Read only inside Plan; changing it afterwards has no effect until Plan runs again.
        /// </summary>
        internal bool IsRepairMode { get; set; }
        public List<Error> Errors { get; }
        public bool IsValid => !Errors.Any();
        /// <summary>
        /// Installed here means present before the plan, taken from the installed side of the
        /// package result.
        /// </summary>
        public bool IsClientInstalled => PackagePlannerResult.GetInstalled().Any(x => x.PackageType == PackageType.DesktopClientHost);
        public bool IsServerInstalled => PackagePlannerResult.GetInstalled().Any(x => x.PackageType == PackageType.DesktopServerHost);
        /// <summary>
        /// Reads the installed applications repository directly and needs no plan.
        /// </summary>
        public bool IsFirstInstallation => !_installedApplicationsRepository.GetAll().Any();
        /// <summary>
        /// Counts a client host only when it is deployed as a module.
        /// </summary>
        public bool WillBeClientHostDeployed => PackagePlannerResult.GetRequested().Any(x => x.PackageType == PackageType.DesktopClientHost && x.DeployMode == DeployMode.Module);
        public bool WillBeAdminClientDeployed => PackagePlannerResult.GetRequested().Any(x => x.PackageType == PackageType.DesktopAdminClient);
        public bool WillBeServerHostDeployed => PackagePlannerResult.GetRequested().Any(x => x.PackageType == PackageType.DesktopServerHost);
        /// <summary>
        /// Whether the server host runs as a service or a tray application depends only on the
        /// IsServerMode setting.
        /// </summary>
        public bool WillBeServerHostDeployedAsService => WillBeServerHostDeployed && _globalConfiguration.InstallerSettings.IsServerMode;
        public bool WillBeServerHostDeployedAsTrayApplication => WillBeServerHostDeployed && !_globalConfiguration.InstallerSettings.IsServerMode;
        public bool WillBeAnyApplicationDeployed => PackagePlannerResult.GetRequested().Any(x => x.PackageType == PackageType.Application);
        public bool WillBeAnyPackageDeployed => PackagePlannerResult.GetRequested().Any();

        public AbstractInstallationPlanner<Resource>.Result ResourcePlannerResult
        {
            get
            {
                // Plans on first access so callers can read the result without calling Plan
                // themselves.
                if (_resourcePlannerResult == null)
                {
                    Plan();
                }

                return _resourcePlannerResult;
            }
        }

        public AbstractInstallationPlanner<IInstallerPackage>.Result PackagePlannerResult
        {
            get
            {
                // Tests the resource result, which Plan assigns after the package result, so once
                // this check passes both results are present.
                if (_resourcePlannerResult == null)
                {
                    Plan();
                }

                return _packagePlannerResult;
            }
        }

        /// <summary>
        /// SQL-server is a shared resource.
        /// Filtering out never touches a installed SQL-server resource.
        /// Removing a shared resource only hurt other applications.
        /// </summary>
        public void FilterOutSqlServerPackageIfNeccessary()
        {
            // Reads the field directly, so Plan must have run before this call or the field is
            // still null.
            var resources = _resourcePlannerResult.GetRequested().Where(x => x.ResourceType == PackageResourceTypes.SQL).ToList();

            if (!resources.Any())
            {
                return;
            }

            // A managed SQL resource keeps the SQL server packages in the plan.
            if (resources.Any(x => x.IsManaged))
            {
                return;
            }

            ManagerEventSource.Log.SqlServerFilteredOut();
            // Only the package result is narrowed; the resource result still lists the SQL
            // resources.
            AdjustPackagePlannerResult(package => !PrerequisitePackages.IsSqlServer(package));
        }

        private void AdjustPackagePlannerResult(System.Func<IInstallerPackage, bool> filter)
        {
            // Pairs are kept or dropped by their installed package, errors carry over, and the
            // result is logged again to show the adjusted plan.
            _packagePlannerResult = new AbstractInstallationPlanner<IInstallerPackage>.Result(_packagePlannerResult, filter);
            LogResults();
        }
    }
}
