/*
 * In repair mode, wipes the install destination folders and reinstalls application packages into
 * them. Planning enables the step only for a repair that is not resuming after a Windows restart.
 * Execution deletes every known destination folder first, then installs each Application package
 * from the plan's to-install list. Because the reinstall comes after the wipe, a failed delete
 * stops the step before anything is reinstalled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class CleanupProgramDataBeforeRepairStep : InstallerStep
    {
        public CleanupProgramDataBeforeRepairStep(IInstallerContext context) : base(context)
        {

        }


        public override void Plan()
        {
            // Disabled when resuming after a restart, so folders are not wiped a second time.
            IsEnabled = Context.InstallationPlanner.IsRepairMode && !Context.Options.InstallationContinuesAfterWindowsRestart;
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            DeleteDestinationFolders();
            InstallApplicationPackages();
        }

        private void DeleteDestinationFolders()
        {
            var logContext = GetType().Name;

            // Folders that do not exist are skipped. A delete failure is logged and rethrown,
            // which stops the loop and the reinstall.
            foreach (var packagePath in GetDestinationFolders())
            {
                if (Directory.Exists(packagePath))
                {
                    try
                    {
                        ManagerEventSource.Log.DeleteDirectory(logContext, packagePath);
                        DirectoryHelper.DeleteDirectory(packagePath);
                    }
                    catch (Exception ex)
                    {
                        ManagerEventSource.Log.DeleteDirectoryFailed(logContext, packagePath, ex.ToString());

                        throw;
                    }
                }
            }
        }

        private static IEnumerable<string> GetDestinationFolders()
        {
            // Covers every PackageType except Unsupported. Types with no destination return null
            // and are dropped, and Distinct makes a folder shared by several types appear only
            // once.
            return GetEnumValuesOf<PackageType>()
                .Where(x => x != PackageType.Unsupported)
                .Select(ModuleDeployment.GetDestinationLocation)
                .Where(x => x != null)
                .Distinct();
        }

        private static IEnumerable<T> GetEnumValuesOf<T>()
        {
            // Enum.GetValues returns an array typed by the enum, so the cast to T[] holds when T
            // is an enum.
            var values = (T[])Enum.GetValues(typeof(T));

            return values.Cast<T>();
        }

        private void InstallApplicationPackages()
        {
            ManagerEventSource.Log.InstallationApplicationPackagesStart();

            var counter = 1;

            // Only Application packages are reinstalled here. ToList fixes the count used in the
            // progress text.
            var applicationPackages = Context.InstallationPlanner.PackagePlannerResult.GetToInstall()
                .Where(x => x.PackageType == PackageType.Application).ToList();

            foreach (var package in applicationPackages)
            {
                // For three packages, the progress arguments are 1 and 3, then 2 and 3, then 3 and
                // 3.
                OnProgress(string.Format(LocalizedStrings.InstallingPackage, counter, applicationPackages.Count));

                ManagerEventSource.Log.InstallationPackageInstallStart(package.Id, package.Version?.ToString(), null);
                // The standalone subfolder flag comes from the package type, so the package is
                // reinstalled into the same kind of location that was wiped above.
                Context.PackageInstaller.Install(package.Id,
                    package.Version,
                    false,
                    null,
                    ModuleDeployment.UseStandaloneSubfolderForPackage(package.PackageType));

                counter++;
            }

            ManagerEventSource.Log.InstallationApplicationPackagesFinish();
        }
    }
}
