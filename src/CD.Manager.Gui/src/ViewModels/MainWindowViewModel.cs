namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Eldatix.CD.Deployment.Contract;
    using Eldatix.CD.Deployment.Contract.Module;
    using Eldatix.CD.Manager.Common.Helpers;
    using Eldatix.CD.Manager.Common.Repositories;
    using Eldatix.CD.Manager.Configuration;
    using Eldatix.CD.Manager.Extensions;
    using Eldatix.CD.Manager.Gui.Navigation;
    using Eldatix.CD.Manager.Gui.Views;
    using Eldatix.CD.Manager.Installation;
    using Eldatix.CD.Manager.Repositories;

    /// <summary>
    /// Main window view model.
    /// </summary>
    [Export]
    internal class MainWindowViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly IInstaller _installer;
        private readonly SettingsViewModel _settings;
        private bool _isBusy;

        /// <summary>
        /// Gets or sets application selection view model.
        /// </summary>
        public ApplicationSelectionViewModel ApplicationSelectionViewModel { get; set; }

        /// <summary>
        /// Gets or sets language data.
        /// </summary>
        public LanguageViewModel LanguageData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="globalConfiguration">The application configuration.</param>
        /// <param name="installer">The installer.</param>
        /// <param name="applicationSelectionViewModel">The application selection view.</param>
        /// <param name="settings">Application settings.</param>
        /// <param name="languageData">Language data.</param>
        [ImportingConstructor]
        public MainWindowViewModel(
            INavigationService navigationService,
            GlobalConfiguration globalConfiguration,
            IInstaller installer,
            ApplicationSelectionViewModel applicationSelectionViewModel,
            SettingsViewModel settings,
            LanguageViewModel languageData)
        {
            this.ApplicationSelectionViewModel = applicationSelectionViewModel;
            this._navigationService = navigationService;
            this._globalConfiguration = globalConfiguration;
            this._installer = installer;
            this._settings = settings;

            // Started and Completed toggle IsBusy, which Closing reads to keep the window open
            // while an installation runs.
            this._installer.Started += (sender, i) =>
            {
                this.IsBusy = true;
            };

            this._installer.Completed += (sender, i) =>
            {
                this.IsBusy = false;
            };

            // The error dialog goes through InvokeOnUIThread, so it is shown on the UI dispatcher
            // whichever thread raises DownloadFailed.
            this._installer.DownloadFailed += (sender, exception) =>
            {
                this.InvokeOnUIThread(() =>
                    this._navigationService.ShowError(Localization.LocalizedStrings.Error, App.ProcessInnerExceptions(exception, out _)));
            };

            this.LanguageData = languageData;
        }

        /// <summary>
        /// Handling application closing.
        /// </summary>
        /// <param name="sender">sender instance.</param>
        /// <param name="e">Event Arguments.</param>
        public void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the event keeps the window open; once Completed clears IsBusy, closing
            // proceeds normally.
            if (this.IsBusy)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether if application is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            set
            {
                if (this._isBusy == value)
                {
                    return;
                }

                this._isBusy = value;
                this.OnPropertyChanged(() => this.IsBusy);
            }
        }

        /// <summary>
        /// Initializes the view model while waiting the repository to load.
        /// </summary>
        /// <returns>The async task.</returns>
        public async Task Initialize()
        {
            // The navigation task is discarded rather than awaited, so loading the source starts
            // without waiting for the view transition.
            _ = this._navigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.None);

            var installationSource = this._globalConfiguration.InstallerSettings.SourceLocation;

            // Only a folder source that does not exist is replaced; web addresses and existing
            // folders load as configured. The replacement path applies to this load only, because
            // LoadSource updates the source without persisting it.
            if (!Directory.Exists(installationSource) && Pkg.Downloader.InstallationSource.InstallationSourceFactory.GetSourceType(installationSource) == Pkg.Downloader.InstallationSource.SourceType.Folder)
            {
                // create and modify the installer source here
                installationSource = CreateModifyInstallerSource();
            }

            await this._settings.LoadSource(installationSource);
        }

        /// <summary>
        /// Initializes the installer after restart to continue the installation process.
        /// </summary>
        /// <param name="folderPath">The path to folder with restart metadata.</param>
        /// <param name="continueAfterWindowsRestart">Value indicating if restart with prerequisite restore is expected.</param>
        /// <returns>The async task.</returns>
        public async Task ContinueAfterRestartAsync(string folderPath, bool continueAfterWindowsRestart)
        {
            // The saved language is restored before anything else, so the remaining steps and
            // views use it.
            this.LanguageData.UpdateLanguage(this._globalConfiguration.InstallerSettings.Language);

            // Saved prerequisites are appended to the installer's list before Plan runs, so they
            // are in place when the plan is made.
            if (continueAfterWindowsRestart)
            {
                // restore prerequisites
                var prerequisites = new PrerequisitePackageRepository(folderPath).GetAll();
                this._installer.PrerequisiteInstaller.PrerequisitesList.AddRange(prerequisites);
            }

            // set view to location of saved restart state
            var restartRepository = new RestartManagerStateRepository(folderPath);

            // restore state of views
            foreach (var appStoredState in restartRepository.Instance.RestartApplicationStates)
            {
                // new Version throws on a stored version it cannot parse, which aborts the
                // restore. For example "2.1.0" parses but "2.1-beta" throws.
                var version = new Version(appStoredState.InstalledApplication.Version);
                // A stored application matches by Id and by either its offered version or its
                // installed version, so it is found whichever of the two was saved.
                var appViewModel = this.ApplicationSelectionViewModel.Applications.FirstOrDefault(x => x.ApplicationInfoProvider.Id == appStoredState.InstalledApplication.Name && (x.ApplicationInfoProvider.Version == version || x.ApplicationInfoProvider.InstalledVersion == version));

                // A stored application missing from the current list stops the restore with
                // InvalidDataException; applications handled earlier in the loop keep the state
                // already set on them.
                if (appViewModel == null)
                {
                    throw new InvalidDataException(string.Format(Localization.LocalizedStrings.ApplicationNotFound, appStoredState.InstalledApplication.Name, appStoredState.InstalledApplication.Version));
                }

                appViewModel.IsChecked = appStoredState.IsMarkedForProcessing();
                appViewModel.ApplicationInfoProvider.SetInstallationState(appStoredState.InstallationState);
                appViewModel.ApplicationInfoProvider.SetApplicationConfiguration(appStoredState.InstalledApplication.Settings);
                appViewModel.ApplicationInfoProvider.SetDiscoveryRegistrations(appStoredState.InstalledApplication.DiscoveryRegistrations);
            }

            // Repair mode is switched on ahead of Plan, so the plan is made with it already in
            // effect.
            if (restartRepository.Instance.IsRepair)
            {
                await this._installer.SetRepairModeAsync(true);
            }

            this._installer.Plan();

            // The requested resources come from the planner result, so this read and the restore
            // below must stay after Plan.
            var resources = this._installer.InstallationPlanner.ResourcePlannerResult.GetRequested().ToList();

            // Restore settings for resources with management of databases
            this.LoadConfiguredResourcesFromTempDirectory(folderPath, resources);

            // Navigation to the progress view comes last, after selections, plan and resource
            // settings are restored.
            _ = this._navigationService.NavigateToView<InstallationProgress>(NavigationAnimation.None);
        }

        /// <summary>
        /// Load and set configured resources to planned for restart process.
        /// </summary>
        /// <param name="folderPath">Folder path to load saved state.</param>
        /// <param name="resources">resources to check and set.</param>
        private void LoadConfiguredResourcesFromTempDirectory(string folderPath, System.Collections.Generic.List<Resource> resources)
        {
            // Saved settings are copied onto planned resources that match by resource type and
            // alias. Saved entries with no planned match are skipped; if two saved entries share a
            // key, both are applied in turn to the same planned resource, and the later one is
            // applied last.
            var resourcesRepository = new InstalledResourcesRepository(Path.Combine(folderPath, "Resources.state"));
            var storedResources = resourcesRepository.GetAll();
            foreach (var cfgResource in storedResources)
            {
                // When several planned resources share type and alias, only the first receives the
                // saved settings.
                var plannedResource = resources.FirstOrDefault(x => x.ResourceType == cfgResource.ResourceType && x.Alias == cfgResource.Alias);
                if (plannedResource is null)
                {
                    continue;
                }

                plannedResource.SetupBy(cfgResource);
            }
        }

        /// <summary>
        /// This method create and modifies the installer source path under user profile and copy files from program data which will be used by manager and packages.
        /// </summary>
        /// <returns>Returns installer source path.</returns>
        private string CreateModifyInstallerSource()
        {
            // The user-profile copy is deleted and then refilled from program data, so each run
            // starts from the program data contents without leftover files. The returned
            // user-profile path becomes the source for this load.
            var userProfileInstallerSourcePath = PlatformFoldersHelper.GetDataFolder(PlatformFolders.DeploymentSource);
            var programDataInstallerSourcePath = PlatformFoldersHelper.GetDataFolder(PlatformFolders.DeploymentSourceProgramData);

            DirectoryHelper.DeleteDirectory(userProfileInstallerSourcePath);
            DirectoryHelper.CopyDirectory(programDataInstallerSourcePath, userProfileInstallerSourcePath);

            return userProfileInstallerSourcePath;
        }
    }
}
