/*
 * Installer step that runs the environment settings script named in the app settings on a
 * SetupData.json file, but only when the plan deploys some package. It optionally passes
 * ModuleFolder as a second argument. If the environment data folder lacks that file, a copy from
 * the application data folder is used and deleted once the script exits. A non-zero exit code
 * fails the step with an ApplicationException.
 */
using System;
using System.IO;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Localization;
using PlatformFolders = Eldatix.CD.Manager.Common.Helpers.PlatformFolders;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class UpdatePackageConfigurationsStep : InstallerStep
    {
        public UpdatePackageConfigurationsStep(IInstallerContext context) : base(context)
        {
        }

        public override void Plan()
        {
            // The step is disabled when no package will be deployed.
            IsEnabled = Context.InstallationPlanner.WillBeAnyPackageDeployed;
        }

        /// <summary>
        /// Optional second script argument; null or empty omits it.
        /// </summary>
        public string ModuleFolder { get; set; }

        internal override int GetProcessStepsCount()
        {
            // Matches the single progress message that ExecuteInternal reports.
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.UpdatingConfiguration);
            ApplySettings();
        }

        private void ApplySettings()
        {
            /* Check environment is configured */
            if (!Directory.Exists(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Environment))) 
            {
                // Without an environment data folder, the step completes without running the
                // script.
                return;
            }

            var configScript = GlobalConfiguration.AppSettings.PlatformToolsApplyEnvironmentSettingsScript;
            // The path is quoted so that a space in it doesn't split the file name.
            var configScriptPath = $"\"{Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ModuleScripts), configScript)}\"";

            var dataPath = GetEnvironmentDataPath(PlatformFolders.Environment);
            // Set to true only when the file was copied in here, which marks it as a temporary
            // copy to delete afterwards.
            var exists = false;
            if (!File.Exists(dataPath)) 
            {
                File.Copy(GetEnvironmentDataPath(PlatformFolders.ApplicationData), dataPath, true);
                exists = true;
            }

            // Produces either "<data path>" alone or "<data path>" "<module folder>", each part
            // quoted.
            var arguments = $"\"{dataPath}\"";
            if (!string.IsNullOrEmpty(ModuleFolder))
            {
                arguments = $"{arguments} \"{ModuleFolder}\"";
            }
            var process = new System.Diagnostics.Process
            {
                // Main arguments - setup data file, module root directory (optional)
                StartInfo = {FileName = configScriptPath, Arguments = arguments, UseShellExecute = false, CreateNoWindow = true}
            };
            ManagerEventSource.Log.ProcessStarted(typeof(UpdatePackageConfigurationsStep).Name, configScriptPath, dataPath);
            process.Start();
            // Blocks with no timeout until the script exits.
            process.WaitForExit();
            // The copy is deleted before the exit code is checked, so a failing script still
            // leaves no copy behind.
            if (exists)
            {
                File.Delete(dataPath);
            }
            if (process.ExitCode != 0)
            {
                throw new ApplicationException("Error applying settings");
            }
        }

        private static string GetEnvironmentDataPath(PlatformFolders folder)
        {
            // Both locations use the same file name, so the copy lands where the script expects
            // it.
            return Path.Combine(PlatformFoldersHelper.GetDataFolder(folder), "SetupData.json");
        }
    }
}
