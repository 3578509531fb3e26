/*
 * Deploys the ordinary, non-prerequisite packages chosen by the installation planner. It first
 * uninstalls the packages marked for removal and then installs the rest, reporting one progress
 * step and one event per package. Packages the planner lists as unchanged are still reinstalled
 * when their requested deploy mode differs from the installed one. Both lists filter out
 * prerequisites, which the prerequisites step handles, and the step always asks for elevation.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Planner;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class InstallPackagesStep : InstallerStep
    {
        public InstallPackagesStep(IInstallerContext context)
            :base(context)
        {
        }
        internal override int GetProcessStepsCount()
        {
            // The count matches the two loops, because each loop reports progress once per item
            // drawn from the same queries.
            return GetPackagesToInstall().Count() + GetPackagesToUninstall().Count();
        }

        protected override void ExecuteInternal()
        {
            int steps = GetProcessStepsCount();
            ManagerEventSource.Log.InstallationPackagesStart(steps);
            UninstallPackages();
            InstallPackages();
            ManagerEventSource.Log.InstallationPackagesFinish();
        }

        public override bool RequiresElevation()
        {
            return true;
        }

        private void InstallPackages()
        {
            // Starts at 1, so the first of three packages is reported as position 1 of 3.
            var packageCounter = 1;
            var itemsToInstall = GetPackagesToInstall().ToList();
            foreach (var package in itemsToInstall)
            {
                var packageInstallDir = GetDestinationInstallDirectory(package);
                OnProgress(string.Format(LocalizedStrings.InstallingPackage, packageCounter, itemsToInstall.Count));
                ManagerEventSource.Log.InstallationPackageInstallStart(
                    package.Id,
                    package.Version?.ToString(),
                    packageInstallDir);
                // The third argument is true only for packages deployed as modules, and the last
                // argument chooses a standalone subfolder based on the package type.
                Context.PackageInstaller.Install(package.Id,
                    package.Version,
                    package.DeployMode == DeployMode.Module,
                    packageInstallDir,
                    ModuleDeployment.UseStandaloneSubfolderForPackage(package.PackageType));
                packageCounter++;
            }
        }

        private void UninstallPackages()
        {
            var packageCounter = 1;
            var itemsToUninstall = GetPackagesToUninstall().ToList();
            foreach (var package in itemsToUninstall)
            {
                var packageInstallDir = GetDestinationUninstallDirectory(package);
                OnProgress(string.Format(LocalizedStrings.UninstallingPackage, packageCounter, itemsToUninstall.Count));
                ManagerEventSource.Log.InstallationPackageUninstallStart(
                    package.Id,
                    package.Version?.ToString(),
                    packageInstallDir);

                Context.PackageInstaller.Uninstall(package.Id,
                    package.Version,
                    packageInstallDir,
                    ModuleDeployment.UseStandaloneSubfolderForPackage(package.PackageType));
                packageCounter++;
            }
        }

        private IEnumerable<IInstallerPackage> GetPackagesToInstall()
        {
            // Union merges new installs with the requested side of unchanged packages whose deploy
            // mode differs, dropping items that compare equal; the last filter removes
            // prerequisites from both parts.
            return Context.InstallationPlanner.PackagePlannerResult.GetToInstall()
                .Union(Context.InstallationPlanner.PackagePlannerResult.WithoutChange
                    .Where(x => x.Requested.DeployMode != x.Installed.DeployMode).Select(x => x.Requested))
                .Where(x=>x.PackageType!= PackageType.Prerequisite);
        }

        /// <summary>
        /// Uses the planner's removal list with prerequisites filtered out, which is also the
        /// source of the step count.
        /// </summary>
        private IEnumerable<IInstallerPackage> GetPackagesToUninstall()
        {
            return Context.InstallationPlanner.PackagePlannerResult.GetToUninstall()
                .Where(x=>x.PackageType!= PackageType.Prerequisite);
        }

        /// <summary>
        /// The destination depends only on the package type, not on the id or version.
        /// </summary>
        private static string GetDestinationInstallDirectory(IInstallerPackage package)
        {
            return ModuleDeployment.GetDestinationLocation(package.PackageType);
        }

        private static string GetDestinationUninstallDirectory(IInstallerPackage package)
        {
            return ModuleDeployment.GetDestinationLocation(package.PackageType);
        }
    }
}
