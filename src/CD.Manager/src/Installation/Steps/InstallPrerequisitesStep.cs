/*
 * Installs, repairs and removes prerequisite packages, and can resume after a Windows restart. In
 * a fresh run the planner's results become PrerequisitePackage entries in the prerequisites
 * installer's list. Before that, the packages and any platform tools are unpacked through the
 * package installer, and platform data and package configurations are prepared. Each list entry is
 * then run and flagged Processed. On a resumed run the list is used as it stands and flagged
 * entries are skipped. Installation runs before removal, and the database installer is invoked
 * when the entries call for it.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using Eldatix.CD.Manager.Planner;
using Eldatix.CD.Manager.Repositories;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class InstallPrerequisitesStep : InstallerStep
    {
        public InstallPrerequisitesStep(IInstallerContext context)
            : base(context)
        {
        }

        /// <summary>
        /// On resume the planner is not consulted, and each stored entry counts twice. Otherwise
        /// each prerequisite counts twice, once for unpacking or removing its package and once for
        /// running it, plus one for platform tools; for example, two installs and one uninstall
        /// with platform tools give (2+1)*2+1 = 7.
        /// </summary>
        internal override int GetProcessStepsCount()
        {
            if (Context.Options.InstallationContinuesAfterWindowsRestart)
            {
                return Context.PrerequisitiesInstaller.PrerequisitesList.Count*2;
            }
            var steps = (GetPrerequisitesToInstall().Count() + GetPrerequisitesToUninstall().Count())*2;
            if (GetPlatformToolsToInstall() != null)
            {
                steps = steps + 1;
            }
            return steps;
        }

        protected override void ExecuteInternal()
        {
            InstallPrerequisites();
            UninstallPrerequisites();
        }

        public override void Plan()
        {
            if (Context.Options.InstallationContinuesAfterWindowsRestart)
            {
                // Disabling the step when there is nothing to do makes the base Execute skip it
                // entirely.
                IsEnabled = Context.PrerequisitiesInstaller.PrerequisitesList.Any();
            }
            else
            {
                IsEnabled = GetPrerequisitesToInstall().Any() || GetPrerequisitesToUninstall().Any();
            }
        }

        public override bool RequiresElevation()
        {
            return true;
        }

        private IEnumerable<PrereqPackage> GetPrerequisitesToInstall()
        {
            // New installs and upgrades are each tagged with their action. PrereqPackage defines
            // no equality, so this Union keeps every wrapper and acts as a concatenation.
            var packages = GetPrereqPackages(Context.InstallationPlanner.PackagePlannerResult.ToInstall, InstallationState.Install);
            var toUpgrade = Context.InstallationPlanner.PackagePlannerResult.ToUpgrade.Select(x => x.Requested);
            packages = packages.Union(GetPrereqPackages(toUpgrade, InstallationState.Upgrade));
            return packages;
        }

        private IEnumerable<PrereqPackage> GetPrerequisitesToUninstall()
        {
            var packages = GetPrereqPackages(Context.InstallationPlanner.PackagePlannerResult.GetToUninstall(), InstallationState.Uninstall);
            return packages;
        }

        private static IEnumerable<PrereqPackage> GetPrereqPackages(IEnumerable<IInstallerPackage> packages, InstallationState action)
        {
            // Keeps only the packages whose type counts as a prerequisite, each paired with the
            // action it will undergo.
            return packages.Where(x => x.PackageType.IsPrerequisitePackage()).Select(x => new PrereqPackage
            {
                Package = x,
                Action = action
            });
        }

        private IInstallerPackage GetPlatformToolsToInstall()
        {
            // Only the first planned platform-tools package is used, and the result is null when
            // none is planned.
            var platformTools = Context.InstallationPlanner.PackagePlannerResult.GetToInstall().FirstOrDefault(x => x.PackageType == PackageType.PlatformTools);
            return platformTools;
        }

        private void InstallPrerequisites()
        {
            if (!Context.Options.InstallationContinuesAfterWindowsRestart)
            {
                var toInstall = GetPrerequisitesToInstall().ToList();
                if (toInstall.Any())
                {
                    // Platform tools are unpacked along with the prerequisite packages but do not
                    // join the list of prerequisites to run.
                    var installersList = new List<IInstallerPackage>(toInstall.Select(x => x.Package));
                    var platformTools = GetPlatformToolsToInstall();
                    if (platformTools != null)
                    {
                        installersList.Add(platformTools);
                    }
                    InstallPrereqPackages(installersList);
                    var prerequisitesList = toInstall.Select(x => x.Package.ToPrerequisitePackage(x.Action)).ToList();
                    // The installer's list is rebuilt from this run's plan, discarding entries
                    // left over from an earlier run.
                    Context.PrerequisitiesInstaller.PrerequisitesList.Clear();
                    Context.PrerequisitiesInstaller.PrerequisitesList.AddRange(prerequisitesList);
                }
            }
            // Upgrades run the same way as installs, and entries already flagged Processed, such
            // as those finished before a restart, are skipped.
            var packages = Context.PrerequisitiesInstaller.PrerequisitesList
                .Where(x => (x.State == InstallationState.Install || x.State == InstallationState.Upgrade) && !x.Processed).ToList();
            int counter = 0;
            foreach (var package in packages)
            {
                OnProgress(string.Format(LocalizedStrings.InstallingPrerequisite, ++counter, packages.Count));
                if (Context.InstallationPlanner.IsRepairMode)
                {
                    // In repair mode each entry is repaired instead of installed, and it is still
                    // flagged afterwards.
                    Context.PrerequisitiesInstaller.Repair(package);
                }
                else
                {
                    Context.PrerequisitiesInstaller.Install(package);
                }
                MarkProcessedPrerequisite(package, package.State);
            }
            // The database is installed only when some entry is a fresh install, not for upgrades
            // alone and not in repair mode; the check also covers entries that were already
            // processed.
            if (Context.PrerequisitiesInstaller.PrerequisitesList.Any(x => x.State == InstallationState.Install) && !Context.InstallationPlanner.IsRepairMode)
            {
                Context.DatabaseInstaller.Install();
            }

        }


        private void UninstallPrerequisites()
        {
            if (!Context.Options.InstallationContinuesAfterWindowsRestart)
            {
                // In a fresh run the list is replaced again, now holding only uninstall entries,
                // so the install entries stored above are discarded.
                var toProcess = GetPrerequisitesToUninstall().Select(x => x.Package.ToPrerequisitePackage(InstallationState.Uninstall));
                Context.PrerequisitiesInstaller.PrerequisitesList.Clear();
                Context.PrerequisitiesInstaller.PrerequisitesList.AddRange(toProcess);
                if (Context.PrerequisitiesInstaller.PrerequisitesList.Any(x=>x.State == InstallationState.Uninstall))
                {
                    // The database is uninstalled before any prerequisite is run for removal, and
                    // only in a fresh run.
                    Context.DatabaseInstaller.Uninstall();
                }
            }

            var packages = Context.PrerequisitiesInstaller.PrerequisitesList
                    .Where(x => x.State == InstallationState.Uninstall && !x.Processed).ToList();
            if (packages.Any())
            {
                int counter = 0;
                foreach (var package in packages)
                {
                    OnProgress(string.Format(LocalizedStrings.UninstallingPrerequisite, ++counter, packages.Count));
                    Context.PrerequisitiesInstaller.Uninstall(package);
                    MarkProcessedPrerequisite(package, package.State);
                }
            }


            // Package files are removed for every uninstall entry, including those processed
            // before a restart, and only after all uninstallers have run.
            var prerequisites = Context.PrerequisitiesInstaller.PrerequisitesList
                .Where(x => x.State == InstallationState.Uninstall).ToList();
            UninstallPrereqPackages(prerequisites);
        }

        private void MarkProcessedPrerequisite(PrerequisitePackage package, InstallationState state)
        {
            // Matches on id, version and state, so an entry with the same id and version but a
            // different action stays unflagged.
            var pkg = Context.PrerequisitiesInstaller.PrerequisitesList.FirstOrDefault(x => x.Id == package.Id && x.Version == package.Version && x.State == state);
            if (pkg != null)
            {
                pkg.Processed = true;
            }
        }


        private void InstallPrereqPackages(List<IInstallerPackage> packages)
        {
            var packageCounter = 1;
            foreach (var package in packages)
            {
                var packageInstallDir = GetDestinationDirectory(package.PackageType);
                OnProgress(string.Format(LocalizedStrings.InstallingPrerequisite, packageCounter, packages.Count));
                ManagerEventSource.Log.InstallationPackageInstallStart(
                    package.Id,
                    package.Version?.ToString(),
                    packageInstallDir);
                Context.PackageInstaller.Install(package.Id,
                    package.Version,
                    true,
                    packageInstallDir,
                    ExtractPackageIdFolder(package.PackageType));
                packageCounter++;
            }
            // Once the packages are unpacked, platform data is prepared and package configurations
            // are updated in the application data folder, each nested step being planned before it
            // executes.
            var step = new PreparePlatformDataStep(Context);
            step.Plan();
            step.Execute();
            var updatePackConfigs = new UpdatePackageConfigurationsStep(Context)
            {
                ModuleFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationData)
            };
            updatePackConfigs.Plan();
            updatePackConfigs.Execute();
        }

        private void UninstallPrereqPackages(List<PrerequisitePackage> packages)
        {
            var packageCounter = 1;
            foreach (var package in packages)
            {
                // The prerequisite type sets the destination and subfolder for every entry.
                var packageInstallDir = GetDestinationDirectory(PackageType.Prerequisite);
                OnProgress(string.Format(LocalizedStrings.UninstallingPrerequisite, packageCounter, packages.Count));
                ManagerEventSource.Log.InstallationPackageUninstallStart(
                    package.Id,
                    package.Version?.ToString(),
                    packageInstallDir);

                Context.PackageInstaller.Uninstall(package.Id,
                    package.Version,
                    packageInstallDir,
                    ExtractPackageIdFolder(PackageType.Prerequisite));
                packageCounter++;
            }
        }

        private static string GetDestinationDirectory(PackageType packageType)
        {
            return ModuleDeployment.GetDestinationLocation(packageType);
        }

        private bool ExtractPackageIdFolder(PackageType packageType)
        {
            return ModuleDeployment.UseStandaloneSubfolderForPackage(packageType);
        }

        /// <summary>
        /// Pairs a planned package with the action to apply to it.
        /// </summary>
        private class PrereqPackage
        {
            public IInstallerPackage Package { get; set; }
            public InstallationState Action { get; set; }
        }
    }
}
