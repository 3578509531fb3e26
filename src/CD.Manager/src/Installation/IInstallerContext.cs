/*
 * Internal context handed to installation steps, giving them the installer, progress callbacks,
 * configuration, and the services and repositories that carry out each part of an install. Most
 * members are read-only; the four script executors, BackupCreated and AllInstallDirectoryItems are
 * settable, so their values can change during a run and be read back from the same context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Installer;
using Eldatix.CD.Manager.Planner;

namespace Eldatix.CD.Manager.Installation
{
    internal interface IInstallerContext
    {
        IInstaller Installer { get; }
        /// <summary>
        /// Plain delegates that let steps report progress and messages without raising the
        /// installer's events themselves.
        /// </summary>
        Action                 ProgressStep { get; }
        Action<string>         ProgressMessage { get; }
        GlobalConfiguration    GlobalConfiguration { get; }
        ProcessesController    ProcessesController { get; }
        DatabaseInstaller      DatabaseInstaller { get; }
        PrerequisiteInstaller  PrerequisitiesInstaller { get; }
        ShortcutManager        ShortcutManager { get; }
        InstallationPlanner    InstallationPlanner { get; }
        IPackageInstaller      PackageInstaller { get; }
        IPackageDownloader     PackageDownloader { get; }
        InstallationSource     InstallationSource { get; }
        IApplicationSource     ApplicationSource { get; }
        InstalledResourcesRepository InstalledResourcesRepository { get; }
        InstalledApplicationsRepository InstalledApplicationsRepository { get; }
        InstallerOptions       Options { get; }
        PortChecker            PortChecker { get; }

        /// <summary>
        /// Separate executors are kept for install, uninstall, repair and post-install module
        /// scripts, and each can be assigned on the context.
        /// </summary>
        ModuleScriptsExecutor ModuleInstallScriptExecutor { get; set; }
        
        ModuleScriptsExecutor ModuleUninstallScriptExecutor { get; set; }
        
        ModuleScriptsExecutor ModuleRepairScriptExecutor { get; set; }
        
        ModuleScriptsExecutor ModulePostInstallScriptExecutor { get; set; }

        bool                     BackupCreated { get; set; }
        
        IEnumerable<FileSystemInfo> AllInstallDirectoryItems { get; set; }
    }
}
