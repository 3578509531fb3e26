/*
 * Bundles the services and shared state that installer steps use into one object reached only
 * through IInstallerContext. The constructor stores the services it is given. The planner, package
 * installer, downloader, installation and application sources and options are not stored; they are
 * read from the IInstaller on every access. A few settable members carry state from one step to
 * later ones, such as whether a backup was made and which data folder entries existed before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Installer;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Common.ScriptExecutor;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Planner;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;

namespace Eldatix.CD.Manager.Installation
{
    /// <summary>
    /// Every member is an explicit interface implementation, so code holding an InstallerContext
    /// reference must go through IInstallerContext to reach any of them.
    /// </summary>
    internal class InstallerContext : IInstallerContext
    {
        private readonly IInstaller _installer;
        private readonly Action _onProgressStep;
        private readonly Action<string> _onProgressMessage;
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly InstalledApplicationsRepository _installedApplicationsRepository;
        private readonly InstalledResourcesRepository _installedResourcesRepository;
        private readonly PortChecker _portChecker;
        private readonly ShortcutManager _shortcutManager;
        private readonly PrerequisiteInstaller _prerequisiteInstaller;
        private readonly DatabaseInstaller _databaseInstaller;
        private readonly ProcessesController _processesController;

        /// <summary>
        /// Stores each argument as given, with no null checks, so a null service only fails later
        /// when a step uses it.
        /// </summary>
        public InstallerContext(IInstaller installer,
            Action onProgressStep,
            Action<string> onProgressMessage,
            GlobalConfiguration globalConfiguration,
            InstalledApplicationsRepository installedApplicationsRepository,
            InstalledResourcesRepository installedResourcesRepository,
            PortChecker portChecker,
            ShortcutManager shortcutManager,
            PrerequisiteInstaller prerequisiteInstaller,
            DatabaseInstaller databaseInstaller,
            ProcessesController processesController
            )
        {
            _installer = installer;
            _onProgressStep = onProgressStep;
            _onProgressMessage = onProgressMessage;
            _globalConfiguration = globalConfiguration;
            _installedApplicationsRepository = installedApplicationsRepository;
            _installedResourcesRepository = installedResourcesRepository;
            _portChecker = portChecker;
            _shortcutManager = shortcutManager;
            _prerequisiteInstaller = prerequisiteInstaller;
            _databaseInstaller = databaseInstaller;
            _processesController = processesController;
        }

        IInstaller IInstallerContext.Installer => _installer;
        Action IInstallerContext.ProgressStep => _onProgressStep;
        Action<string> IInstallerContext.ProgressMessage => _onProgressMessage;
        GlobalConfiguration IInstallerContext.GlobalConfiguration => _globalConfiguration;
        ProcessesController IInstallerContext.ProcessesController => _processesController;
        DatabaseInstaller IInstallerContext.DatabaseInstaller => _databaseInstaller;
        PrerequisiteInstaller IInstallerContext.PrerequisitiesInstaller => _prerequisiteInstaller;
        ShortcutManager IInstallerContext.ShortcutManager => _shortcutManager;
        /// <summary>
        /// These members forward to the installer on each read instead of caching, so they always
        /// return the installer's current values.
        /// </summary>
        InstallationPlanner IInstallerContext.InstallationPlanner => _installer.InstallationPlanner;
        IPackageInstaller IInstallerContext.PackageInstaller => _installer.PackageInstaller;
        IPackageDownloader IInstallerContext.PackageDownloader => _installer.PackageDownloader;
        InstallationSource IInstallerContext.InstallationSource => _installer.InstallationSource;
        IApplicationSource IInstallerContext.ApplicationSource => _installer.ApplicationSource;
        InstalledResourcesRepository IInstallerContext.InstalledResourcesRepository => _installedResourcesRepository;
        InstalledApplicationsRepository IInstallerContext.InstalledApplicationsRepository => _installedApplicationsRepository;

        /// <summary>
        /// Auto-properties with setters start as null, or false for BackupCreated, and keep that
        /// value until some step assigns them, so readers must not assume they are set.
        /// </summary>
        ModuleScriptsExecutor IInstallerContext.ModuleInstallScriptExecutor { get; set; }
        ModuleScriptsExecutor IInstallerContext.ModuleUninstallScriptExecutor { get; set; }
        ModuleScriptsExecutor IInstallerContext.ModuleRepairScriptExecutor { get; set; }
        ModuleScriptsExecutor IInstallerContext.ModulePostInstallScriptExecutor { get; set; }
        /// <summary>
        /// BackupCurrentStateStep sets this to true after the file copy and database backup both
        /// succeed, or straight away when installation resumes after a Windows restart.
        /// </summary>
        bool IInstallerContext.BackupCreated { get; set; }
        InstallerOptions IInstallerContext.Options => _installer.Options;
        PortChecker IInstallerContext.PortChecker => _portChecker;
        /// <summary>
        /// BackupCurrentStateStep fills this with the top-level files and folders of the data
        /// folder before it copies anything.
        /// </summary>
        IEnumerable<FileSystemInfo> IInstallerContext.AllInstallDirectoryItems { get; set; }
    }
}
