/*
 * Installs or repairs applications by running a fixed, ordered list of installer steps that share
 * one context object. SetNewInstallationSourceAsync must run first, because it builds the
 * installation source, application source, planner, package installer and downloader that
 * everything else reads. Plan then runs the planner and each step's own planning, and it counts
 * the progress steps. ApplyChanges executes every step in order and, if any exception occurs,
 * restores the application store from the backup folder. Progress, start, completion and download
 * failures are reported to listeners through events, and a static lock keeps planning and applying
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation.Steps;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Planner;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Installer;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Repositories;

namespace Eldatix.CD.Manager.Installation
{
    /// <summary>
    /// Exported through MEF under the IInstaller contract, so consumers resolve it by interface;
    /// most members are explicit interface implementations reachable only through IInstaller.
    /// </summary>
    [Export(typeof(IInstaller))]
    class Installer : IInstaller
    {
        /// <summary>
        /// Uses the default HashSet comparer, so membership tests are case-sensitive.
        /// </summary>
        public static readonly HashSet<string> BackupIgnoredDirs = new HashSet<string> { "database", "rollback", "source", "logs", "repository", "tmp" };
        
        /// <summary>
        /// Static, so Plan, ApplyChanges and ApplyDelayedChanges are serialized across every
        /// Installer instance, not just this one; SetNewInstallationSourceAsync does not take it.
        /// </summary>
        private static readonly object Lock = new object();
        
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly InstallerOptions _installerOptions;
        private readonly ProcessesController _processesController;
        private readonly ShortcutManager _shortcutManager;
        private readonly DatabaseInstaller _databaseInstaller;
        private readonly PrerequisiteInstaller _prerequisiteInstaller;
        private readonly InstalledApplicationsRepository _installedApplicationsRepository;
        private readonly InstalledResourcesRepository _installedResourcesRepository;
        private readonly IInstallUiFactory _installUiFactory;
        private readonly IPackageRepository _localPackageRepository;
        private readonly List<InstallerStep> _installSteps;
        private readonly IInstallerContext _installerContext;
        private readonly string _backupFolder;
        /// <summary>
        /// Set by PlanInstallation and reported to Started listeners at the start of ApplyChanges,
        /// so it is zero if ApplyChanges runs without a prior Plan.
        /// </summary>
        private int _stepcount;
        /// <summary>
        /// Read by CreateInstallationSource and copied into each new planner, so a change only
        /// takes effect once the source is rebuilt.
        /// </summary>
        private bool _isRepairMode;
        /// <summary>
        /// This and the next four fields are null until SetNewInstallationSourceAsync has completed
        /// at least once.
        /// </summary>
        private InstallationSource _installationSource;
        private IApplicationSource _applicationSource;
        private IPackageDownloader _packageDownloader;
        private InstallationPlanner _installationPlanner;
        private IPackageInstaller _packageInstaller;
        private readonly RestartManager _restartManager;

        [ImportingConstructor]
        public Installer(GlobalConfiguration globalConfiguration, InstalledApplicationsRepository installedApplicationsRepository,
            InstalledResourcesRepository installedResourcesRepository, PortChecker portChecker, IInstallUiFactory installUiFactory)
        {
            _globalConfiguration = globalConfiguration;
            _installedResourcesRepository = installedResourcesRepository;
            _installUiFactory = installUiFactory;
            _installedApplicationsRepository = installedApplicationsRepository;
            _localPackageRepository = PackageRepository.FromLocalPath(PlatformFoldersHelper.GetDataFolder(PlatformFolders.LocalPackageRepository));
            _processesController = new ProcessesController(globalConfiguration, this);
            _shortcutManager = new ShortcutManager(globalConfiguration, this);
            _databaseInstaller = new DatabaseInstaller(this);
            _restartManager = new RestartManager(this, globalConfiguration);
            _prerequisiteInstaller = new PrerequisiteInstaller(_restartManager);
            _backupFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.Backup);
            _installerOptions = new InstallerOptions();
            // The context carries the progress callbacks, so steps raise this installer's
            // ProgressStep and ProgressMessage events without holding a reference to them.
            _installerContext = new InstallerContext(this, OnProgressStep, OnProgressMessage, _globalConfiguration,
                _installedApplicationsRepository, _installedResourcesRepository, portChecker, _shortcutManager, _prerequisiteInstaller, _databaseInstaller, _processesController);

            // Planning and execution both walk this list in order, so backup happens after
            // processes are stopped and before packages are installed. ApplyChanges calls Execute
            // on every entry, while the step count and the elevation check only consider enabled
            // ones.
            _installSteps = new List<InstallerStep>
            {
                new ShutDownProcessesStep(_installerContext),
                new BackupCurrentStateStep(_installerContext),
                new SetupInstallationSourceBeforeRepairStep(_installerContext),
                new DownloadPackagesStep(_installerContext),
                new CleanupProgramDataBeforeRepairStep(_installerContext),
                new InstallPrerequisitesStep(_installerContext),
                new SetAutomaticHostStartStep(_installerContext),
                new SetServerPortStep(_installerContext),
                new SetServerUrlStep(_installerContext),
                new PrepareModuleScriptsStep(_installerContext),
                new SaveShortcutStateStep(_installerContext),
                new InstallPackagesStep(_installerContext),
                new PreparePlatformDataStep(_installerContext),
                new UpdatePackageConfigurationsStep(_installerContext),
                new RegisterAsServiceIfNotStandaloneStep(_installerContext),
                new SaveApplicationStateStep(_installerContext),
                new SaveResourcesStateStep(_installerContext),
                new SaveIntegrationSettingsStep(_installerContext),
                new RunModuleInstallScriptStep(_installerContext),
                new RunModuleRepairScriptStep(_installerContext),
                new RunModulePostInstallScriptStep(_installerContext),
                new ReserveHttpSpacesStep(_installerContext),
                new UpdateShortcutsStep(_installerContext),
                new CleanupStep(_installerContext),
                new RunModuleUninstallScriptStep(_installerContext),
                new FinishInstallationStep(_installerContext)
            };
        }

        public bool IsRepairMode { get { return _isRepairMode; } }

        /// <summary>
        /// Rebuilds the source, application source, planner and downloader from the current
        /// source's original string so the new mode reaches all of them. This requires a source to
        /// have been set earlier.
        /// </summary>
        public async Task SetRepairModeAsync(bool isRepairMode)
        {
            _isRepairMode = isRepairMode;
            await ((IInstaller)this).SetNewInstallationSourceAsync(_installationSource.Source.OriginalString);
        }

        InstallationSource IInstaller.InstallationSource
        {
            get { return _installationSource; }
        }

        IApplicationSource IInstaller.ApplicationSource
        {
            get { return _applicationSource; }
        }

        IPackageDownloader IInstaller.PackageDownloader
        {
            get { return _packageDownloader; }
        }

        InstallationPlanner IInstaller.InstallationPlanner
        {
            get { return _installationPlanner; }
        }

        IPackageInstaller IInstaller.PackageInstaller
        {
            get { return _packageInstaller; }
        }

        PrerequisiteInstaller IInstaller.PrerequisiteInstaller
        {
            get { return _prerequisiteInstaller; }
        }

        RestartManager IInstaller.RestartManager
        {
            get { return _restartManager; }
        }

        public event EventHandler<InstallationResult> Completed;

        /// <summary>
        /// Listeners are notified before the summary is published. Only success results carry a
        /// summary, so failed installations are never published.
        /// </summary>
        private void OnCompleted(InstallationResult e)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot cause a null invocation; the other raisers below
            // follow the same pattern.
            var handler = Completed;

            if (handler != null)
            {
                handler(this, e);
            }

            if (e.InstallationSummary != null)
            {
                _installationSource.TryPublishInstallationSummary(e.InstallationSummary);
            }
        }

        public event EventHandler<int> Started;

        private void OnStarted(int e)
        {
            var handler = Started;
            if (handler != null) handler(this, e);
        }

        public event EventHandler ProgressStep;

        private void OnProgressStep()
        {
            var handler = ProgressStep;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler<ProgressType> SetProgressType;

        private void OnSetProgressType(ProgressType type)
        {
            var handler = SetProgressType;
            if (handler != null) handler(this, type);
        }

        public event EventHandler<string> ProgressMessage;

        private void OnProgressMessage(string e)
        {
            var handler = ProgressMessage;
            if (handler != null) handler(this, e);
        }

        public event EventHandler<Exception> DownloadFailed;

        protected virtual void OnDownloadFailed(Exception e)
        {
            var handler = DownloadFailed;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Runs under the shared lock so planning cannot interleave with ApplyChanges.
        /// </summary>
        private void PlanInstallation()
        {
            lock (Lock)
            {
                ManagerEventSource.Log.InstallationPrepareStart();

                using (new PerformanceLogger("InstallationPlanner.Plan()"))
                {
                    // The planner runs before any step plans, and each step's Plan is then called
                    // in list order.
                    _installationPlanner.Plan();
                }

                _installSteps.ForEach(x =>
                {
                    using (new PerformanceLogger(x.GetType().Name + " - InstallerStep.Plan()"))
                    {
                        x.Plan();
                    }
                });

                using (new PerformanceLogger("InstallationPlanner.Plan()"))
                {
                    // Only enabled steps count. For example, enabled steps reporting 2, 3 and 1
                    // give a count of 6, and disabled steps add nothing.
                    _stepcount = _installSteps.Where(s => s.IsEnabled).Sum(x => x.GetProcessStepsCount());
                }

                ManagerEventSource.Log.InstallationPrepareFinish(_stepcount);
            }
        }

        bool IInstaller.IsElevationRequired
        {
            // True as soon as one enabled step requires elevation; disabled steps are ignored even
            // if they would need it.
            get { return _installSteps.Any(x => x.IsEnabled && x.RequiresElevation()); }
        }

        bool IInstaller.IsWindowsRestartRequired
        {
            get { return _restartManager.WindowsRestartRequested; }
        }

        Task IInstaller.SetNewInstallationSourceAsync(string newSource)
        {
            return ((IInstaller)this).SetNewInstallationSourceAsync(newSource, null);
        }

        /// <summary>
        /// Order matters: the application source must be initialized before the planner is built,
        /// because the planner takes it in its constructor. If the application source setup throws,
        /// the progress type is still reset, but the planner, package installer and downloader keep
        /// their previous objects.
        /// </summary>
        async Task IInstaller.SetNewInstallationSourceAsync(string newSource, Func<IApplicationSource, IApplicationSource> setApplicationSourceProxy)
        {
            _installationSource = CreateInstallationSource(newSource);

            try
            {
                OnProgress(LocalizedStrings.DownloadAndValidateAppPackages);

                OnSetProgressType(ProgressType.Indeterminate);

                // The progress bar is left indeterminate while application information is
                // downloaded and validated, because no step count is known yet.
                await ReassingApplicationSource(_installationSource, _installedApplicationsRepository, setApplicationSourceProxy);
            }
            finally
            {
                OnSetProgressType(ProgressType.Normal);
            }

            _installationPlanner = new InstallationPlanner(_globalConfiguration, _installationSource, _applicationSource, _installedApplicationsRepository, _installedResourcesRepository);
            // The repair flag is copied once here, so the planner does not see later changes to
            // IsRepairMode.
            _installationPlanner.IsRepairMode = IsRepairMode;

            _packageInstaller = new PackageInstaller(_installationSource.LocalRepositoryCache, PlatformFoldersHelper.GetDataFolder(PlatformFolders.LocalPackageRepository));
            // The force-download option is passed by value when the downloader is created, so
            // changing Options afterwards has no effect until a new source is set.
            _packageDownloader = new PackageDownloader(_installationSource,
                _globalConfiguration.InstallerSettings,
                _installerOptions.ForcePackageDownloadFromInstallationSource
                );
        }

        /// <summary>
        /// The indeterminate progress type is restored to normal even if planning throws.
        /// </summary>
        void IInstaller.Plan()
        {
            try
            {
                OnSetProgressType(ProgressType.Indeterminate);

                PlanInstallation();
            }
            finally
            {
                OnSetProgressType(ProgressType.Normal);
            }
        }

        /// <summary>
        /// Holds the shared lock for the whole run, including rollback and cleanup, so a second
        /// ApplyChanges or ApplyDelayedChanges waits until this one finishes.
        /// </summary>
        bool IInstaller.ApplyChanges()
        {
            lock (Lock)
            {
                bool successfulInstallation = false;
                bool backupPreserved = false;
                try
                {
                    ManagerEventSource.Log.InstallationStarted();

                    OnStarted(_stepcount);

                    // Both preparations run inside the try, so a failure here also triggers
                    // rollback. Connection strings are updated from the resources the planner
                    // marked as requested.
                    _installationPlanner.FilterOutSqlServerPackageIfNeccessary();

                    var sqlResources = new SqlResources(_installationPlanner.ResourcePlannerResult.GetRequested());
                    sqlResources.UpdateConnectionStrings();

                    foreach (var installerStep in _installSteps)
                    {
                        using (new PerformanceLogger(string.Format("Executing {0}", installerStep.GetType())))
                        {
                            installerStep.Execute();
                        }
                    }

                    OnProgress(LocalizedStrings.Done);

                    successfulInstallation = true;

                    ManagerEventSource.Log.InstallationSuccessful();

                    // Blocks for one second while still holding the lock; the finally block runs
                    // after this and before the caller receives true.
                    Task.Delay(TimeSpan.FromSeconds(1)).Wait();

                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception, whether from preparation or from a step, ends in rollback and
                    // a false return value.
                    OnProgress(LocalizedStrings.RollingBack);
                    // The logged error text becomes the failure message given to Completed, unless
                    // the rollback itself fails.
                    string errorMessage = ManagerEventSource.Log.InstallationError(ex);
                    backupPreserved = DoRollBack(errorMessage);
                    return false;
                }
                finally
                {
                    // Backup handling and shortcut cleanup share one try, so a failure in backup
                    // handling skips shortcut cleanup and is only logged.
                    try
                    {
                        if (Directory.Exists(_backupFolder))
                        {
                            // A backup is preserved only when rollback threw. The folder is then
                            // renamed with an underscore and a local yyyyMMdd-HHmmss suffix, so it
                            // is not overwritten by the next run.
                            if (backupPreserved)
                            {
                                var backupDirectory = new DirectoryInfo(_backupFolder);
                                // Parent is null only when the backup folder is a root directory;
                                // in that case the folder is left where it is.
                                if (backupDirectory.Parent != null)
                                {
                                    var newBackupName = Path.Combine(
                                        backupDirectory.Parent.FullName,
                                        backupDirectory.Name + string.Format("_{0:yyyyMMdd-HHmmss}", DateTime.Now));

                                    DirectoryHelper.MoveDirectory(_backupFolder, newBackupName, false);
                                }
                            }
                            else
                            {
                                // This runs after a success, and after a rollback that did not
                                // remove the folder itself.
                                DirectoryHelper.DeleteDirectory(_backupFolder);
                            }
                        }

                        _shortcutManager.Cleanup();
                    }
                    catch (Exception e)
                    {
                        ManagerEventSource.Log.InstallationRemoveBackupFailed(e.ToString());
                    }

                    // A failure's Completed event was already raised inside DoRollBack, so only
                    // success is reported here, after backup cleanup has finished.
                    if (successfulInstallation)
                    {
                        OnCompleted(CreateSuccessfullInstallationResult());
                    }
                    
                    DirectoryHelper.CleanUpTempDirectories();
                }
            }
        }

        /// <summary>
        /// Does nothing unless DelayedFinishInstallationStep is set. Otherwise it runs only the
        /// finish step, directly and outside the normal sequence, and errors are logged rather than
        /// thrown.
        /// </summary>
        void IInstaller.ApplyDelayedChanges()
        {
            if(!_installerOptions.DelayedFinishInstallationStep)
            {
                return;
            }

            lock (Lock)
            {
                var finishInstallationStep = _installSteps.FirstOrDefault(x => x is FinishInstallationStep) as FinishInstallationStep;
                if (finishInstallationStep != null)
                {
                    try
                    {
                        finishInstallationStep.ExecuteStep();
                    }
                    catch (Exception e)
                    {
                        ManagerEventSource.Log.InstallationError(e);
                    }
                }
            }
        }

        InstallerOptions IInstaller.Options
        {
            get { return _installerOptions; }
        }

        /// <summary>
        /// The summary lists every application the application source reports as affected,
        /// converted to application actions.
        /// </summary>
        private InstallationResult CreateSuccessfullInstallationResult()
        {
            var installationSummary = new InstallationSummaryTrackingData
            {
                Result = InstallationResultType.Successful.ToString(),
                Applications = _applicationSource.GetAffectedApplications().Select(x => x.ToApplicationAction()).ToList()
            };

            return new InstallationResult(InstallationResultType.Successful, string.Empty, installationSummary);
        }

        private InstallationResult CreateFailedInstallationResult(string message)
        {
            return new InstallationResult(InstallationResultType.Failed, message, null);
        }

        /// <summary>
        /// Returns true only when RollBack threw. In that case Completed carries the rollback
        /// exception's message instead of the original error.
        /// </summary>
        private bool DoRollBack(string message)
        {
            bool backupPreserved = false;
            try
            {
                RollBack();
                OnCompleted(CreateFailedInstallationResult(message));
            }
            catch(Exception e)
            {
                backupPreserved = true;
                ManagerEventSource.Log.InstallationError(e.ToString());
                OnCompleted(CreateFailedInstallationResult(e.Message));
            }
            return backupPreserved;
        }

        /// <summary>
        /// Without a backup there is nothing to restore, so this returns at once and no files,
        /// database or shortcuts are touched; DoRollBack still reports the failure.
        /// </summary>
        private void RollBack()
        {
            if (!_installerContext.BackupCreated)
            {
                return;
            }

            // Hosts are stopped before files are deleted and moved back.
            _processesController.ShutDownHosts();

            ManagerEventSource.Log.InstallationRollingBack(_backupFolder);

            try
            {
                // The database rollback runs before the restore, and either one throwing aborts
                // the file restore.
                _databaseInstaller.Rollback();
                _databaseInstaller.Restore();

                var installFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationStore);
                // Builds the set of entries to keep: items recorded in the context, keyed by
                // lower-cased name, minus the names found in the backup. Duplicate names that
                // differ only in case make ToDictionary throw.
                var installFolderContent = _installerContext.AllInstallDirectoryItems?.ToDictionary(k => k.Name.ToLowerInvariant(), v => v) 
                    ?? new Dictionary<string, FileSystemInfo>();

                FileSystemInfo[] backupFolderContent = null;
                if (Directory.Exists(_backupFolder))
                {
                    backupFolderContent = new DirectoryInfo(_backupFolder).GetFileSystemInfos();
                    foreach (var f in backupFolderContent)
                    {
                        var fileName = f.Name.ToLowerInvariant();
                        if (installFolderContent.ContainsKey(fileName))
                        {
                            installFolderContent.Remove(fileName);
                        }
                    }
                }

                // Every top-level entry not in the keep set, except the backup folder itself, is
                // deleted. For example, if the recorded items are bin, logs and config.json and
                // the backup holds bin and config.json, only logs is kept, so bin and any newly
                // added folder are deleted.
                var oldInstallFolderContent = new DirectoryInfo(installFolder).GetFileSystemInfos();
                foreach (var f in oldInstallFolderContent)
                {
                    if (!f.FullName.Equals(_backupFolder, StringComparison.InvariantCultureIgnoreCase) &&
                        !installFolderContent.ContainsKey(f.Name.ToLowerInvariant()))
                    {
                        // Existence is rechecked because an earlier deletion may already have
                        // removed the path.
                        if (f is DirectoryInfo && Directory.Exists(f.FullName))
                        {
                            DirectoryHelper.DeleteDirectory(f.FullName);
                        }
                        else if (f is FileInfo && File.Exists(f.FullName))
                        {
                            DirectoryHelper.DeleteFile(f.FullName);
                        }
                    }
                }

                if (backupFolderContent != null && backupFolderContent.Any())
                {
                    foreach (var f in backupFolderContent)
                    {
                        // Backed-up directories are moved back and files are copied, both
                        // overwriting what is at the destination.
                        var destination = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ApplicationStore), f.Name);
                        if (f is DirectoryInfo)
                        {
                            DirectoryHelper.MoveDirectory(f.FullName, destination, overwriteIfExists: true);
                        }
                        else
                        {
                            DirectoryHelper.CopyFile(f.FullName, destination, overwrite: true);
                        }
                    }

                    ManagerEventSource.Log.InstallationRolledBackSuccessfully(_backupFolder);
                }
                else
                {
                    // A missing or empty backup folder is only logged; the rollback continues with
                    // shortcuts and prerequisites.
                    ManagerEventSource.Log.BackupFolderMissing(_backupFolder);
                }

                _shortcutManager.Restore();

                // Removing the backup here means the finally block in ApplyChanges finds nothing
                // to delete after a successful rollback.
                if (Directory.Exists(_backupFolder))
                {
                    DirectoryHelper.DeleteDirectory(_backupFolder);
                }

                // On a first installation, prerequisites installed by this run are removed.
                // Otherwise the host is started again, because it was shut down above.
                if(_installationPlanner.IsFirstInstallation)
                {
                    UninstallNewPrerequisites();
                }
                else
                {
                    _installerContext.ProcessesController.StartHost();
                }
            }
            catch (Exception e)
            {
                ManagerEventSource.Log.InstallationRollBackFailed(e.ToString());
                throw;
            }
        }

        private void UninstallNewPrerequisites()
        {
            // Only packages the planner scheduled for installation and typed as prerequisites are
            // selected, each converted to an uninstall request.
            var installedPrerequisits = _installationPlanner.PackagePlannerResult.GetToInstall()
                .Where(x => x.PackageType.IsPrerequisitePackage())
                .Select(x => x.ToPrerequisitePackage(InstallationState.Uninstall))
                .ToArray();

            foreach (var prerequisite in installedPrerequisits)
            {
                _prerequisiteInstaller.Uninstall(prerequisite);
            }
        }

        /// <summary>
        /// Every message advances the progress by one step before the text is shown.
        /// </summary>
        private void OnProgress(string message)
        {
            OnProgressStep();
            OnProgressMessage(message);
        }

        /// <summary>
        /// IsRepairMode is read here, which is why SetRepairModeAsync sets the flag before
        /// rebuilding the source.
        /// </summary>
        private InstallationSource CreateInstallationSource(string source)
        {
            ManagerEventSource.Log.SetInstallationSource(source);

            var tempDir = new DirectoryInfo(PlatformFoldersHelper.GetDataFolder(PlatformFolders.InstallerCache));
            IInstallerSettings installerSettings = _globalConfiguration.InstallerSettings;
            var result = new InstallationSourceFactory(GlobalConfiguration.Brand.Id, installerSettings)
                .CreateInstallationSource(GetUri(source), tempDir, IsRepairMode);

            // In repair mode the local repository cache is cleared, except when the installation
            // is continuing after a Windows restart.
            if (IsRepairMode && !_installerOptions.InstallationContinuesAfterWindowsRestart)
            {
                result.CleanupLocalRepositoryCache();
            }

            return result;
        }

        /// <summary>
        /// Replaces the application source and makes sure DownloadFailed is forwarded exactly once.
        /// </summary>
        private async Task ReassingApplicationSource(
            InstallationSource installationSource,
            InstalledApplicationsRepository installedApplicationsRepository,
            Func<IApplicationSource, IApplicationSource> setApplicationSourceProxy)
        {
            if (_applicationSource != null)
            {
                // Unsubscribing from the old source stops a replaced source from still raising
                // this installer's DownloadFailed event.
                _applicationSource.DownloadFailed -= ApplicationSourceOnDownloadFailed;
            }

            _applicationSource = new ApplicationSource(
                installationSource,
                _localPackageRepository,
                installedApplicationsRepository,
                _installUiFactory,
                _globalConfiguration.InstallerSettings);

            // The proxy may wrap or replace the new source, and the subscription and
            // initialization below apply to whatever object it returns.
            _applicationSource = setApplicationSourceProxy != null ? setApplicationSourceProxy(_applicationSource) : _applicationSource;

            _applicationSource.DownloadFailed += ApplicationSourceOnDownloadFailed;
            await _applicationSource.InitializeApplicationInfoProviders();
        }

        private void ApplicationSourceOnDownloadFailed(object sender, Exception exception)
        {
            OnDownloadFailed(exception);
        }

        /// <summary>
        /// RelativeOrAbsolute accepts both absolute URIs and relative strings. Any constructor
        /// failure, including a null source, is rethrown as an ArgumentException that names the
        /// source, and the original exception is dropped.
        /// </summary>
        private static Uri GetUri(string source)
        {
            try
            {
                return new Uri(source, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                throw new ArgumentException("Invalid source - " + source);
            }
        }
    }
}
