namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using Commands;
    using Configuration;
    using Deployment.Metadata;
    using Exceptions;
    using Gui.Views;
    using Installation;
    using Localization;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Navigation;
    using Pkg.Downloader.InstallationSource;
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Settings view model.
    /// </summary>
    [Export]
    internal class SettingsViewModel : NavigatableViewModel
    {
        /// <summary>
        /// Holds the global configuration
        /// </summary>
        private readonly GlobalConfiguration _globalConfiguration;

        private readonly IInstaller _installer;
        private readonly ApplicationSelectionViewModel _applicationSelectionViewModel;
        private string _sourceLocation;
        private bool _isBusy;
        private bool _isSourceLocationValid;
        /// <summary>
        /// Starts true; LoadSource overwrites it from the installer's source type once a source is
        /// loaded.
        /// </summary>
        private bool _isFolderSourceSelected = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="globalConfiguration">The global configuration.</param>
        /// <param name="installer">Installer object, required for resetting client source to default value</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="applicationSelectionViewModel">Application selection view model.</param>
        [ImportingConstructor]
        public SettingsViewModel(
            GlobalConfiguration globalConfiguration,
            IInstaller installer,
            INavigationService navigationService,
            ApplicationSelectionViewModel applicationSelectionViewModel)
            : base(navigationService, globalConfiguration)
        {
            this._globalConfiguration = globalConfiguration;
            this._installer = installer;
            this._applicationSelectionViewModel = applicationSelectionViewModel;
            // Each CanExecute reads view-model state, so the setters that change that state call
            // RaiseCanExecuteChanged on the matching command.
            this.BrowseCommand = new RelayCommand<object>(this.BrowseForSourceCommandExecute, this.BrowseForSourceCommandCanExecute);
            this.UpdateSourceCommand = new RelayCommand<object>(this.UpdateSourceCommandExecute, this.UpdateSourceCommandCanExecute);
            this.ResetToDefaultSourceCommand = new RelayCommand<object>(this.ResetToDefaultSourceCommandExecute, this.ResetToDefaultSourceCommandCanExecute);
        }

        /// <summary>
        /// Gets BrowseCommand - used for setting path for source
        /// </summary>
        public RelayCommand<object> BrowseCommand { get; }

        /// <summary>
        /// Gets UpdateSourceCommand - used for saving and updating Source path
        /// </summary>
        public RelayCommand<object> UpdateSourceCommand { get; }

        /// <summary>
        /// Gets ResetToDefaultSourceCommand - used for resetting the source to the default location
        /// </summary>
        public RelayCommand<object> ResetToDefaultSourceCommand { get; }

        /// <summary>
        /// Gets a value indicating whether the servermode check is enabled.
        /// It is enabled when there's no applications installed.
        /// </summary>
        public bool IsServerModeCheckBoxEnabled => this._installer.InstallationPlanner.IsFirstInstallation;

        /// <summary>
        /// Gets or sets a value indicating whether the installer must have server capabilities.
        /// </summary>
        public bool IsServerMode
        {
            // This reads and writes the shared global configuration directly. The value is
            // persisted only when GlobalConfiguration.Save runs, as in UpdateInstallationSource
            // with persist set.
            get => this._globalConfiguration.InstallerSettings.IsServerMode;

            set
            {
                if (value != this._globalConfiguration.InstallerSettings.IsServerMode)
                {
                    this._globalConfiguration.InstallerSettings.IsServerMode = value;

                    this.OnPropertyChanged(() => this.IsServerMode);
                }
            }
        }

        /// <summary>
        /// This functionality is not supported.
        /// </summary>
        /// <param name="target">Not supported.</param>
        /// <param name="cancellationToken">Not supported.</param>
        /// <returns>Not supported.</returns>
        /// <exception cref="NotSupportedException">Exception cause for not supported.</exception>
        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This functionality is not supported.
        /// </summary>
        /// <param name="target">Not supported.</param>
        /// <param name="cancellationToken">Not supported.</param>
        /// <returns>Always false.</returns>
        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Performs the go-back navigational action by navigating to the <see cref="ApplicationSelection" />.
        /// </summary>
        /// <param name="target">The indication target for navigation back.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task which is completed once the action has been performed.</returns>
        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            this.NavigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.SwipeRight);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Checks whether the go-back navigational action can be performed.
        /// </summary>
        /// <param name="target">The indication target for navigation back.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Always <c>true</c>.</returns>
        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets navigation button display text.
        /// </summary>
        public override string ForwardCommandText
        {
            get { return null; }
        }

        /// <summary>
        /// Gets navigation button display text.
        /// </summary>
        public override string BackCommandText
        {
            get { return LocalizedStrings.Back; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to start installation automatically.
        /// </summary>
        public bool StartAutomaticallyEnabled
        {
            get
            {
                // AutomaticStart is nullable; an unset value reads as false.
                return this._globalConfiguration.InstallerSettings.AutomaticStart ?? false;
            }

            set
            {
                // Comparing the nullable with a bool treats null as different, so assigning false
                // over an unset value stores false and notifies.
                if (this._globalConfiguration.InstallerSettings.AutomaticStart != value)
                {
                    this._globalConfiguration.InstallerSettings.AutomaticStart = value;

                    this.OnPropertyChanged(() => this.StartAutomaticallyEnabled);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether installation source type folder.
        /// </summary>
        public bool IsFolderSourceSelected
        {
            get
            {
                return this._isFolderSourceSelected;
            }

            set
            {
                if (this._isFolderSourceSelected != value)
                {
                    this._isFolderSourceSelected = value;
                    this.OnPropertyChanged(() => this.IsFolderSourceSelected);
                    // Browsing is allowed only for folder sources, so the browse command is
                    // re-queried whenever this flag flips.
                    this.BrowseCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the source location for packages.
        /// </summary>
        public string SourceLocation
        {
            get
            {
                return this._sourceLocation;
            }

            set
            {
                if (this._sourceLocation != value)
                {
                    this._sourceLocation = value;
                    this.OnPropertyChanged(() => this.SourceLocation);
                    // Validation must run before RaiseCanExecuteChanged, because
                    // UpdateSourceCommandCanExecute reads IsSourceLocationValid.
                    this.ValidateSourceLocation();
                    this.UpdateSourceCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether use while busy.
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
                // IsEnabled is derived from IsBusy and has no setter, so its notification is
                // raised here.
                this.OnPropertyChanged(() => this.IsEnabled);
                this.UpdateSourceCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets a value opposite to IsBusy property.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !this.IsBusy;
            }
        }

        /// <summary>
        /// Gets or value pointing if package location is valid.
        /// </summary>
        /// <returns>A boolean for validation.</returns>
        public bool IsSourceLocationValid
        {
            get
            {
                return this._isSourceLocationValid;
            }

            set
            {
                if (value != this._isSourceLocationValid)
                {
                    this._isSourceLocationValid = value;
                    this.OnPropertyChanged(() => this.IsSourceLocationValid);
                }
            }
        }

        /// <summary>
        /// Load new source configuration
        /// </summary>
        /// <param name="selectedSourceLocation">The source location to load.</param>
        /// <returns>The async task.</returns>
        public async Task LoadSource(string selectedSourceLocation)
        {
            this.SourceLocation = selectedSourceLocation;
            await this.UpdateInstallationSource(false);
            // The flag is read after the update, so it reflects the source the installer now holds
            // rather than the entered text.
            this.IsFolderSourceSelected = this._installer.InstallationSource.SourceType == SourceType.Folder;
        }

        /// <summary>
        /// Browse for installer source using folder browser
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        private void BrowseForSourceCommandExecute(object obj)
        {
            var browseFolderDialog = new CommonOpenFileDialog
            {
                Title = LocalizedStrings.SelectSource,
                IsFolderPicker = true,
                InitialDirectory = this.SourceLocation,

                AddToMostRecentlyUsedList = false,
                AllowNonFileSystemItems = false,
                DefaultDirectory = this.SourceLocation,
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                Multiselect = false,
                ShowPlacesList = true,
            };

            var result = browseFolderDialog.ShowDialog();
            // Only an OK result changes SourceLocation; the assignment also revalidates it and
            // re-queries the update command.
            if (result == CommonFileDialogResult.Ok)
            {
                this.SourceLocation = browseFolderDialog.FileName;
            }
        }

        /// <summary>
        /// Determine whether browse for source may be used
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        /// <returns>True if folder source is selected</returns>
        private bool BrowseForSourceCommandCanExecute(object obj)
        {
            return this.IsFolderSourceSelected;
        }

        /// <summary>
        /// Save the specified installer source
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        private async void UpdateSourceCommandExecute(object obj)
        {
            // The update is awaited before navigating back, so the view is left only after the new
            // source has been applied and saved.
            await this.UpdateInstallationSource(true);
            await this.GoBackAsync(null, CancellationToken.None);
        }

        /// <summary>
        /// Determine whether source can be reset
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        /// <returns>Returns True if process is not busy</returns>
        private bool ResetToDefaultSourceCommandCanExecute(object obj)
        {
            return !this.IsBusy;
        }

        /// <summary>
        /// Save the default source from the deployment environment
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        private async void ResetToDefaultSourceCommandExecute(object obj)
        {
            // Assigning SourceLocation runs the same validation and notifications as a user edit;
            // the default is then persisted like any other source.
            this.SourceLocation = DeploymentEnvironment.SourceLocation;
            await this.UpdateInstallationSource(true);
            await this.GoBackAsync(null, CancellationToken.None);
        }

        /// <summary>
        /// Determine whether save source is allowed
        /// </summary>
        /// <param name="obj">An object which is passed to execute - not used</param>
        /// <returns>True if path is not null or empty, process is not busy and path is valid</returns>
        private bool UpdateSourceCommandCanExecute(object obj)
        {
            // All three must hold. An empty string fails the first check on its own, before
            // validity is considered.
            return !string.IsNullOrEmpty(this.SourceLocation) && !this.IsBusy && this.IsSourceLocationValid;
        }

        /// <summary>
        /// Update the configuration with a valid installation source location.
        /// </summary>
        /// <param name="persist">Value indicating if configuration file must be updated.</param>
        /// <returns>The async task.</returns>
        private async Task UpdateInstallationSource(bool persist)
        {
            try
            {
                // remove validation events subscription on state handling while updating repository
                this._applicationSelectionViewModel.UnbindApplicationsValidationAndTermsConfirmationChange();

                // IsBusy is set before the work starts, so commands that read it stay disabled
                // throughout; finally clears it on success and failure alike.
                this.IsBusy = true;

                // update repo on backgorund thread
                await Task.Run(async () =>
                {
                    // This runs on a thread-pool thread, so the UI stays responsive while the new
                    // repository loads.
                    this._globalConfiguration.ChangeSourceLocation(this.SourceLocation, persist, false);
                    await this._applicationSelectionViewModel.SetNewInstallationSourceRoot(this.SourceLocation);
                });

                if (persist)
                {
                    // Only user-initiated updates save the configuration. LoadSource passes false,
                    // so a start-up substitute path is not written back.
                    this._globalConfiguration.Save();
                }

                // An empty-name notification makes bindings re-read every property of this view
                // model.
                this.OnPropertyChanged();
            }
            catch (Exception e)
            {
                // Any failure, whatever its type, reaches callers as HttpApiException with the
                // same message and the original as inner exception.
                throw new HttpApiException(e.Message, e);
            }
            finally
            {
                // restore validation events after getting new repository
                this._applicationSelectionViewModel.BindApplicationsValidationAndTermsConfirmationChange();

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Validate source location for Url type
        /// </summary>
        private void ValidateSourceLocation()
        {
            try
            {
                // Only parsing as an absolute URI is checked. An absolute local folder such as
                // C:\Packages parses as a file URI and passes; a relative path, an empty string or
                // null fails.
                _ = new Uri(this.SourceLocation);
                this.IsSourceLocationValid = true;
            }
            catch
            {
                this.IsSourceLocationValid = false;
            }
        }

        /// <summary>
        /// Refreshes the server mode state when navigated to.
        /// </summary>
        public override void OnNavigate()
        {
            base.OnNavigate();

            // These two are read straight from configuration and the planner, which raise no
            // notification here, so they are refreshed each time the view is shown.
            this.OnPropertyChanged(() => this.IsServerMode);
            this.OnPropertyChanged(() => this.IsServerModeCheckBoxEnabled);
        }
    }
}
