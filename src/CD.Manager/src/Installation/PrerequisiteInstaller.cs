/*
 * Installs, upgrades, uninstalls and repairs prerequisite packages by running each package's
 * scripts and reading their exit codes. Every public action first runs a validation script.
 * Install and Uninstall then run a detection script and return early when there is nothing to do,
 * while Repair always runs. The action script's exit code is mapped to a result. An Error result
 * throws, and a result asking for a restart is passed to the RestartManager. Failures are logged,
 * then either rethrown unchanged or wrapped in a prerequisite exception.
 */
using System;
using System.Collections.Generic;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.ModuleScripts;
using Eldatix.CD.Manager.Repositories;

namespace Eldatix.CD.Manager.Installation
{
    /// <summary>
    /// Flags read by installer steps. For example, InstallationContinuesAfterWindowsRestart makes
    /// the backup step keep the backup it already has, and it disables the download step and the
    /// repair cleanup step.
    /// </summary>
    public class InstallerOptions
    {
        public bool StartClient { get; set; }
        public bool InstallationContinuesAfterWindowsRestart { get; set; }
        public bool ForcePackageDownloadFromInstallationSource { get; set; }
        public bool DelayedFinishInstallationStep { get; set; }
    }

    /// <summary>
    /// Holds no per-package state apart from PrerequisitesList. Every call builds fresh script
    /// executors for the package it is given.
    /// </summary>
    public class PrerequisiteInstaller
    {
        private enum PrerequisiteAction
        {
            Install,
            Upgrade,
            Uninstall,
            Repair
        }

        public List<PrerequisitePackage> PrerequisitesList { get; }

        /// <summary>
        /// Exit codes the install, uninstall and repair scripts may return. Only 0, 1 and 2 pass
        /// the custom result checker, and any other code maps to Error.
        /// </summary>
        private const int SuccessExitCode = 0;
        private const int SuccessButRestartIsRequiredExitCode = 1;
        private const int RestartIsRequiredBeforeInstallationExitCode = 2;
        private const int ErrorExitCode = 3;

        /// <summary>
        /// Detection script codes: 0 means the prerequisite is present and 1 means it is absent.
        /// </summary>
        private const int IsPrereqInstalledExitCode = 0;
        private const int IsNotPrereqInstalledExitCode = 1;

        private readonly RestartManager _restartManager;

        internal PrerequisiteInstaller(RestartManager restartManager)
        {
            _restartManager = restartManager;

            PrerequisitesList = new List<PrerequisitePackage>();
        }

        public void Install(PrerequisitePackage package)
        {
            // Only the Upgrade state selects the Upgrade action; every other state is treated as a
            // plain Install.
            var action = package.State == InstallationState.Upgrade ? PrerequisiteAction.Upgrade : PrerequisiteAction.Install;

            // Validation runs outside the try below, so its exceptions reach the caller without
            // being wrapped and are logged only by Validate.
            Validate(package, action);

            // The detection result decides for both Install and Upgrade: if detection reports the
            // prerequisite as present (exit code 0), no install script runs.
            if (IsInstalled(package, action))
            {
                return;
            }

            try
            {
                ManagerEventSource.Log.PrerequisiteInstallationStart(package.Id);
                var result = ExecuteScript(package, ScriptType.PrereqInstall, action);

                // A script exit code outside 0, 1 and 2 ends up here as Error and is turned into
                // an exception.
                if (result == PrerequisiteInstallationResult.Error)
                {
                    throw new InstallPrerequisiteException($"Error occured while installing {package.Id} prerequisite");
                }

                ManagerEventSource.Log.PrerequisiteInstallationFinished(package.Id, result.ToString());
                RestartWindowsIfNeededAndContinueInstallation(result);
            }
            catch (PrerequisiteException ex)
            {
                // Exceptions of PrerequisiteException type, such as one thrown just above if it
                // derives from that type, propagate unchanged after logging.
                ManagerEventSource.Log.PrerequisiteInstallationError(package.Id, ex.ToString());

                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and wrapped, keeping the original as the inner
                // exception.
                ManagerEventSource.Log.PrerequisiteInstallationError(package.Id, ex.ToString());

                throw new InstallPrerequisiteException($"Failed to install {package.Id} prerequisite", ex);
            }
        }

        public void Uninstall(PrerequisitePackage package)
        {
            const PrerequisiteAction action = PrerequisiteAction.Uninstall;

            Validate(package, action);

            // The logic is the reverse of Install: uninstalling only happens when detection
            // reports the prerequisite as present.
            if (!IsInstalled(package, action))
            {
                return;
            }

            try
            {
                ManagerEventSource.Log.PrerequisiteUninstallationStart(package.Id);
                var result = ExecuteScript(package, ScriptType.PrereqUninstall, action);

                if (result == PrerequisiteInstallationResult.Error)
                {
                    throw new UninstallPrerequisiteException($"Error occured while uninstalling {package.Id} prerequisite");
                }

                ManagerEventSource.Log.PrerequisiteUninstallationFinished(package.Id, result.ToString());
                RestartWindowsIfNeededAndContinueInstallation(result);
            }
            catch (PrerequisiteException ex)
            {
                ManagerEventSource.Log.PrerequisiteUninstallationError(package.Id, ex.ToString());

                throw;
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.PrerequisiteUninstallationError(package.Id, ex.ToString());

                throw new UninstallPrerequisiteException($"Failed to uninstall {package.Id} prerequisite", ex);
            }
        }

        public void Repair(PrerequisitePackage package)
        {
            const PrerequisiteAction action = PrerequisiteAction.Repair;

            // Repair skips detection, so the repair script runs whether or not the prerequisite is
            // currently detected.
            Validate(package, action);

            try
            {
                ManagerEventSource.Log.PrerequisiteRepairStart(package.Id);
                var result = ExecuteScript(package, ScriptType.PrereqRepair, action);

                if (result == PrerequisiteInstallationResult.Error)
                {
                    throw new InstallPrerequisiteException($"Error occured while repairing {package.Id} prerequisite");
                }

                ManagerEventSource.Log.PrerequisiteRepairFinished(package.Id, result.ToString());
                RestartWindowsIfNeededAndContinueInstallation(result);
            }
            catch (PrerequisiteException ex)
            {
                ManagerEventSource.Log.PrerequisiteRepairError(package.Id, ex.ToString());

                throw;
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.PrerequisiteRepairError(package.Id, ex.ToString());

                throw new InstallPrerequisiteException($"Failed to repair {package.Id} prerequisite", ex);
            }
        }

        private bool IsInstalled(PrerequisitePackage package, PrerequisiteAction action)
        {
            ManagerEventSource.Log.DetectIfPrerequisiteIsInstalledStart(package.Id);
            var scriptExecutor = CreateScriptExecutor(package, ScriptType.PrereqDetection, new ModuleScripts.IArgument[0], action);
            // Accepts only exit codes 0 and 1 as valid detection outcomes. Any other code is left
            // for the executor to handle.
            scriptExecutor.SetCustomResultChecker(result => result == IsPrereqInstalledExitCode || result == IsNotPrereqInstalledExitCode);
            // Only exit code 0 counts as installed, so 1 yields false.
            var result = scriptExecutor.Execute() == IsPrereqInstalledExitCode;
            ManagerEventSource.Log.DetectIfPrerequisiteIsInstalledFinished(package.Id, result);

            return result;
        }

        private void Validate(PrerequisitePackage package, PrerequisiteAction action)
        {
            ManagerEventSource.Log.ValidatePrerequisiteStart(package.Id, action.ToString());

            try
            {
                // The validation script gets the action name as the prereqAction argument, for
                // example "Upgrade" or "Repair", so one script can check each kind of request.
                var arguments = new[]
                    { ModuleScriptExecutor.CreateArgument("prereqAction", $"{action}") };

                CreateScriptExecutor(package, ScriptType.PrereqValidation, arguments, action).Execute();

                ManagerEventSource.Log.ValidatePrerequisiteFinished(package.Id, action.ToString(), "OK");
            }
            catch (Exception ex)
            {
                // The outcome is logged with the exception message in place of "OK", and the
                // exception is rethrown as is.
                ManagerEventSource.Log.ValidatePrerequisiteFinished(package.Id, action.ToString(), ex.Message);

                throw;
            }
        }

        /// <summary>
        /// A plain Success needs no restart, so it falls through the switch and nothing happens.
        /// </summary>
        private void RestartWindowsIfNeededAndContinueInstallation(PrerequisiteInstallationResult result)
        {
            switch (result)
            {
                case PrerequisiteInstallationResult.SuccessRestartRequired:
                    // Exit code 1: the script succeeded but asked for a Windows restart.
                    _restartManager.RequestWindowsRestart();
                    break;
                case PrerequisiteInstallationResult.RestartRequiredBeforeInstallation:
                    // Exit code 2: the script reported that Windows must restart before the
                    // installation can go on.
                    _restartManager.RestartWindowsAndContinueInstallation();
                    break;
            }
        }

        private static ModuleScriptsExecutor CreateScriptExecutor(PrerequisitePackage package,
            ScriptType scriptType,
            ModuleScripts.IArgument[] additionalArguments,
            PrerequisiteAction action)
        {
            var appFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.ManagerInternalFolder);
            // The module is named from the id and version joined by a dot, so Id "Foo" with
            // Version "1.2" gives "Foo.1.2", located in the manager's internal data folder.
            var moduleEntry = new ModuleScriptsExecutor.ModuleEntry
                (
                    $"{package.Id}.{package.Version}",
                    appFolder
                );

            return new ModuleScriptsExecutor(false, scriptType, additionalArguments, new[] { moduleEntry });
        }

        /// <summary>
        /// Runs an install, uninstall or repair script with no extra arguments and turns its exit
        /// code into a PrerequisiteInstallationResult.
        /// </summary>
        private static PrerequisiteInstallationResult ExecuteScript(PrerequisitePackage package,
            ScriptType scriptType,
            PrerequisiteAction action)
        {
            var scriptExecutor = CreateScriptExecutor(package, scriptType, new ModuleScripts.IArgument[0], action);
            scriptExecutor.SetCustomResultChecker(res => res == SuccessExitCode || res == SuccessButRestartIsRequiredExitCode
                                                         || res == RestartIsRequiredBeforeInstallationExitCode);

            return GetInstallationResultFromExitCode(scriptExecutor.Execute());
        }

        /// <summary>
        /// Example: 0 gives Success, 1 gives SuccessRestartRequired, 2 gives
        /// RestartRequiredBeforeInstallation, and 3 or any other value gives Error.
        /// </summary>
        private static PrerequisiteInstallationResult GetInstallationResultFromExitCode(int exitCode)
        {
            switch (exitCode)
            {
                case SuccessExitCode:
                    return PrerequisiteInstallationResult.Success;
                case SuccessButRestartIsRequiredExitCode:
                    return PrerequisiteInstallationResult.SuccessRestartRequired;
                case RestartIsRequiredBeforeInstallationExitCode:
                    return PrerequisiteInstallationResult.RestartRequiredBeforeInstallation;
                default:
                    return PrerequisiteInstallationResult.Error;
            }
        }
    }
}
