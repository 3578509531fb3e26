/*
 * Before a repair, moves every .nupkg file in the AppData folder into the installation source's
 * local repository cache, replacing any file of the same name there. It is enabled only in repair
 * mode, and not when the installation is continuing after a Windows restart. A failed move is
 * logged and rethrown, which ends the step.
 */
using System.Collections.Generic;
using System.IO;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SetupInstallationSourceBeforeRepairStep : InstallerStep
    {
        public SetupInstallationSourceBeforeRepairStep(IInstallerContext context) : base(context)
        {
        }

        public override void Plan()
        {
            IsEnabled = Context.InstallationPlanner.IsRepairMode && !Context.Options.InstallationContinuesAfterWindowsRestart;
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            MoveNugetPackagesToInstallationSource();
        }

        private void MoveNugetPackagesToInstallationSource()
        {
            var place = GetType().Name;
            var target = Context.InstallationSource.LocalRepositoryCache;
            // cleanUp: false leaves packages already in the cache in place.
            DirectoryHelper.EnsureDirectoryExists(target, cleanUp: false);

            foreach (var nugetPath in GetNugetPackages())
            {
                // Skips a path that no longer exists by the time it is reached.
                if (File.Exists(nugetPath))
                {
                    try
                    {
                        ManagerEventSource.Log.MoveFile(place, nugetPath);
                        var destination = Path.Combine(target, Path.GetFileName(nugetPath));
                        // File.Move throws if the destination exists, so a same-named cached
                        // package is deleted first.
                        if (File.Exists(destination))
                        {
                            DirectoryHelper.DeleteFile(destination);
                        }
                        File.Move(nugetPath, destination);
                    }
                    catch (System.Exception ex)
                    {
                        ManagerEventSource.Log.MoveFileFailed(place, nugetPath, ex.ToString());
                        // Rethrowing stops the loop, so packages after the failing one are not
                        // moved.
                        throw;
                    }
                }
            }
        }

        private static IEnumerable<string> GetNugetPackages()
        {
            var dataFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.AppData);
            if (Directory.Exists(dataFolder))
            {
                var directory = new DirectoryInfo(dataFolder);
                // The pattern overload of EnumerateFiles searches only the top-level folder, not
                // subfolders.
                foreach (var file in directory.EnumerateFiles("*.nupkg"))
                {
                    yield return file.FullName;
                }
            }
        }
    }
}
