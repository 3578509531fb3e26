/*
 * Runs the module uninstall script. When the planner will deploy no package at all, it then
 * removes the manager's own leftovers: the integration settings file, the application and resource
 * state files, the log folder, the self-update cache and finally the data folders. Each file or
 * directory removal is logged under the class name before DirectoryHelper deletes it.
 */
using System.IO;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class RunModuleUninstallScriptStep : InstallerStep
    {
        /// <summary>
        /// Tags every log entry written by this step with the class name.
        /// </summary>
        private static readonly string _place = typeof(RunModuleUninstallScriptStep).Name;

        public RunModuleUninstallScriptStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.CleaningUp);
            Context.ModuleUninstallScriptExecutor?.Execute();

            // Cleanup happens only when nothing stays deployed; if any package remains, its state
            // files, settings and logs are kept.
            if (!Context.InstallationPlanner.WillBeAnyPackageDeployed)
            {
                RemoveIntegrationSettings();
                RemoveApplicationsState();
                RemoveResourcesState();
                RemoveLogFolder();
                RemoveSelfUpdateCache();
                // Runs last so it sees the folders as left by the earlier deletions.
                RemoveEmptyFolders();
            }
        }

        private void RemoveEmptyFolders()
        {
            // Unlike the other removals, these two folders are not checked for existence here.
            // WritableFiles is deleted with its contents, while SharedData only loses its empty
            // subdirectories.
            var dataFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.WritableFiles);
            ManagerEventSource.Log.DeleteDirectory(_place, dataFolder);
            DirectoryHelper.DeleteDirectory(dataFolder);
            dataFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.SharedData);
            ManagerEventSource.Log.DeleteDirectory(_place, dataFolder);
            DirectoryHelper.RemoveEmptyDirectories(dataFolder);
        }

        private void RemoveIntegrationSettings()
        {
            var filename = GlobalConfiguration.GetIntegrationSettingFilename();
            DeleteFile(filename);
        }

        private void RemoveApplicationsState()
        {
            var filename = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.AppData), "Applications.state");
            DeleteFile(filename);
        }

        private void RemoveResourcesState()
        {
            var filename = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.AppData), "Resources.state");
            DeleteFile(filename);
        }

        private void RemoveLogFolder()
        {
            var logFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.Logs);
            DeleteDirectory(logFolder);
        }

        private void RemoveSelfUpdateCache()
        {
            var selfUpdateCache = PlatformFoldersHelper.GetDataFolder(PlatformFolders.SelfUpdateCache);
            DeleteDirectory(selfUpdateCache);
        }

        /// <summary>
        /// The existence check means absent directories are neither logged nor passed to
        /// DirectoryHelper; DeleteFile below follows the same pattern for files.
        /// </summary>
        private void DeleteDirectory(string directory)
        {
            if (Directory.Exists(directory))
            {
                ManagerEventSource.Log.DeleteDirectory(_place, directory);
                DirectoryHelper.DeleteDirectory(directory);
            }
        }

        private void DeleteFile(string filename)
        {
            if (File.Exists(filename))
            {
                ManagerEventSource.Log.DeleteFile(_place, filename);
                DirectoryHelper.DeleteFile(filename);
            }
        }
    }
}
