/*
 * Drives the application selection page. It loads the installer's application source into view
 * models and shows them through three filtered, name-sorted views over one shared collection:
 * updates, installed, and not installed. Install-state changes on any application mark a replan.
 * GoForwardAsync then plans and branches to plan errors, advanced settings, an elevated restart,
 * or installation progress. CanGoForwardAsync combines terms agreement, per-application validation
 * and the busy flag. RepairAsync switches the installer to repair mode, reloads and takes the same
 * forward path. Bind and Unbind attach and detach the state-change handler only on applications
 * present at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    internal partial class ApplicationSelectionViewModel : NavigatableViewModel
    {
        private readonly IInstaller _installer;
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly RestartManager _restartManager;
        private bool _isDataLoading;
        private bool _isBusy;
        private bool _showMessageNoApplicationAvailable;
        /// <summary>
        /// Alternates on each UpdateAllCommand run: the first run sets ToBeUpdated true on every
        /// valid update, the next sets it false, and so on.
        /// </summary>
        private bool _updateAllFlag = true;
        private ICollectionView _applicationUpdatesView;
        private ICollectionView _installedApplicationsView;
        private ICollectionView _notInstalledApplicationsView;
        private ObservableCollection<ApplicationViewModel> _applications;
        private ApplicationViewModel _selectedMenuItem;
        public RelayCommand<object> UpdateAllCommand { get; set; }
        /// <summary>
        /// Set by every install-state change; Replan calls Plan only while this is set, and clears
        /// it afterwards.
        /// </summary>
        bool _shouldReplan;
        private bool _isEnabled = true;

        [ImportingConstructor]
        public ApplicationSelectionViewModel(
            IInstaller installer,
            GlobalConfiguration globalConfiguration,
            INavigationService navigationService)
            : base(navigationService, globalConfiguration)
        {
            // The page starts in the loading state, so settings and repair stay disabled until the
            // first source load finishes.
            IsDataLoading = true;
            _installer = installer;
            _globalConfiguration = globalConfiguration;
            _restartManager = installer.RestartManager;
            UpdateAllCommand = new RelayCommand<object>(param => UpdateAllExecute());
        }

        public bool IsYourAppsVisible
        {
            get
            {
                // Comparing IsEmpty with true makes this true when the installed view has not been
                // created yet; the updates view counts only once it exists and is non-empty.
                return _installedApplicationsView?.IsEmpty != true || _applicationUpdatesView?.IsEmpty == false;
            }
        }

        public bool IsOtherAppsVisible
        {
            get
            {
                return _notInstalledApplicationsView?.IsEmpty == false;
            }
        }

        public bool IsUpdatesVisible
        {
            get
            {
                return _applicationUpdatesView?.IsEmpty == false;
            }
        }

        public bool IsDataLoading
        {
            get
            {
                return _isDataLoading;
            }
            set
            {
                if (_isDataLoading == value)
                {
                    return;
                }

                _isDataLoading = value;
                OnPropertyChanged(() => IsDataLoading);
                RefreshNavigation();
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                    RefreshNavigation();
                }
            }
        }

        /// <summary>
        /// The getter also folds in IsBusy, but only the setter raises a change notification for
        /// IsEnabled; changes to IsBusy do not raise it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !IsBusy && _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public bool ShowMessageNoApplicationAvailable
        {
            get
            {
                return _showMessageNoApplicationAvailable;
            }
            set
            {
                if (_showMessageNoApplicationAvailable == value)
                {
                    return;
                }

                _showMessageNoApplicationAvailable = value;
                OnPropertyChanged(() => ShowMessageNoApplicationAvailable);
            }
        }

        public ICollectionView ApplicationUpdatesView
        {
            get
            {
                if (_applicationUpdatesView == null)
                {
                    // Views are built lazily over the same Applications collection, so clearing
                    // and refilling that collection updates all three views.
                    _applicationUpdatesView = new CollectionViewSource { Source = Applications }.View;
                    _applicationUpdatesView.Filter = item =>
                    {
                        var app = item as ApplicationViewModel;
                        var instVersion = app?.ApplicationInfoProvider?.InstalledVersion;
                        if (instVersion == null)
                        {
                            return false;
                        }

                        var newVersion = app.Version ?? new Version(0, 0, 0, 0);
                        return instVersion < newVersion;
                    };
                    _applicationUpdatesView.SortDescriptions.Add(new SortDescription { Direction = ListSortDirection.Ascending, PropertyName = "Name" });
                }
                // Every read of this getter raises IsUpdatesVisible, so re-binding the view also
                // re-evaluates that visibility.
                OnPropertyChanged(() => IsUpdatesVisible);
                return _applicationUpdatesView;
            }
        }

        public ICollectionView InstalledApplicationsView
        {
            get
            {
                if (_installedApplicationsView == null)
                {
                    _installedApplicationsView = new CollectionViewSource { Source = Applications }.View;
                    _installedApplicationsView.Filter = item =>
                        {
                            var app = item as ApplicationViewModel;
                            // Installed-like states include pending remove, upgrade and modify.
                            // Applications already in the updates view are left out, so none
                            // appears in both lists.
                            return GetIsAppInstalled(app) && !IsAppInUpdates(app);
                        };
                    _installedApplicationsView.SortDescriptions.Add(new SortDescription { Direction = ListSortDirection.Ascending, PropertyName = "Name" });
                }
                OnPropertyChanged(() => IsYourAppsVisible);
                return _installedApplicationsView;
            }
        }

        private bool GetIsAppInstalled(ApplicationViewModel application)
        {
            return application.InstallationState == ApplicationInstallationState.Installed ||
                   application.InstallationState == ApplicationInstallationState.ToBeRemoved ||
                   application.InstallationState == ApplicationInstallationState.ToBeUpgraded ||
                   application.InstallationState == ApplicationInstallationState.ToBeModified;
        }

        private bool IsAppInUpdates(ApplicationViewModel application)
        {
            // Uses the updates view's current filtered contents, so the result depends on that
            // view having been refreshed first.
            return ApplicationUpdatesView.Contains(application);
        }

        public ICollectionView NotInstalledApplicationsView
        {
            get
            {
                if (_notInstalledApplicationsView == null)
                {
                    _notInstalledApplicationsView = new CollectionViewSource { Source = Applications }.View;
                    _notInstalledApplicationsView.Filter = item => ((ApplicationViewModel)item).InstallationState == ApplicationInstallationState.NotInstalled;
                    _notInstalledApplicationsView.SortDescriptions.Add(new SortDescription { Direction = ListSortDirection.Ascending, PropertyName = "Name" });
                }
                OnPropertyChanged(() => IsOtherAppsVisible);
                return _notInstalledApplicationsView;
            }
        }

        private void RefreshApplicationViews()
        {
            // Updates are refreshed before the installed view because the installed filter asks
            // the updates view which applications it holds.
            ApplicationUpdatesView.Refresh();
            InstalledApplicationsView.Refresh();
            NotInstalledApplicationsView.Refresh();
        }

        public ObservableCollection<ApplicationViewModel> Applications
        {
            get
            {
                // Created once and never replaced; reloads clear and refill this same instance so
                // the views bound to it stay valid.
                return _applications ?? (_applications = new ObservableCollection<ApplicationViewModel>());
            }
        }

        public ApplicationViewModel SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            set
            {
                // Moves the highlight by clearing IsHighlited on the previous item before setting
                // it on the new one; null on either side is skipped.
                if (_selectedMenuItem != value)
                {
                    if (_selectedMenuItem != null)
                    {
                        _selectedMenuItem.IsHighlited = false;
                    }

                    _selectedMenuItem = value;

                    if (_selectedMenuItem != null)
                    {
                        _selectedMenuItem.IsHighlited = true;
                    }

                    OnPropertyChanged(() => SelectedMenuItem);
                }
            }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToInstall
        {
            get
            {
                // States are compared with equality, so the three sets cannot overlap and Union
                // just concatenates them. The query is lazy and re-evaluated on every enumeration.
                return ApplicationsToFreshInstall.Union(ApplicationsToModify
                    .Union(ApplicationsToUpgrade));
            }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToFreshInstall
        {
            get
            {
                return Applications.Where(a => a.InstallationState == ApplicationInstallationState.ToBeInstalled);
            }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToModify
        {
            get
            {
                return Applications.Where(a => a.InstallationState == ApplicationInstallationState.ToBeModified);
            }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToUpgrade
        {
            get
            {
                return Applications.Where(a => a.InstallationState == ApplicationInstallationState.ToBeUpgraded);
            }
        }

        public IEnumerable<ApplicationViewModel> ApplicationsToRemove
        {
            get
            {
                return Applications.Where(a => a.InstallationState == ApplicationInstallationState.ToBeRemoved);
            }
        }

        public async Task SetNewInstallationSourceRoot(string newSource)
        {
            await UpdateInstallationSourceRoot(async () =>
            {
                using (var perlogger = new PerformanceLogger("_installer.SetNewSource(newSource)"))
                {
                    await _installer.SetNewInstallationSourceAsync(newSource);
                }
            });
        }

        public Task UpdateInstallationSourceRoot()
        {
            return UpdateInstallationSourceRoot(null);
        }

        /// <summary>
        /// Shared by the plain reload and the source change. The finally block clears the loading
        /// state and sets the empty-list message even when the source change or the read throws.
        /// </summary>
        private async Task UpdateInstallationSourceRoot(Func<Task> updateSourceAction)
        {
            try
            {
                InvokeOnUIThread(() =>
                {
                    IsDataLoading = true;
                    ShowMessageNoApplicationAvailable = false;
                    SelectedMenuItem = null;
                });

                if (updateSourceAction != null)
                {
                    await updateSourceAction();
                }

                // The application list is materialised on the calling thread, so the UI-thread
                // work below only wraps the items in view models.
                var sourceApplications = _installer.ApplicationSource.Applications.ToList();

                InvokeOnUIThread(() =>
                {
                    var apps = new ObservableCollection<ApplicationViewModel>();

                    using (var perlogger = new PerformanceLogger("_installer.ApplicationSource.Applications"))
                    {
                        foreach (var aip in sourceApplications)
                        {
                            // Each view model receives NotifyIsBusy, which lets any single
                            // application mark the whole page busy.
                            var app = new ApplicationViewModel(aip, NavigationService, _globalConfiguration, NotifyIsBusy);
                            apps.Add(app);
                        }
                    }


                    // Clears and refills the existing collection instead of assigning a new one,
                    // so the filtered views keep following it.
                    Applications.Clear();
                    foreach (var app in apps)
                    {
                        Applications.Add(app);
                    }

                    // Selects the first application whose nullable IsChecked is true; with none,
                    // the selection stays null.
                    SelectedMenuItem = Applications.FirstOrDefault(x => x.IsChecked.HasValue && x.IsChecked.Value);

                    using (var perlogger = new PerformanceLogger("RefreshApplicationViews()"))
                    {
                        RefreshApplicationViews();
                    }
                });
            }
            finally
            {
                InvokeOnUIThread(() =>
                {
                    IsDataLoading = false;
                    // Shown whenever the collection is empty after the attempt, including when the
                    // load failed before any refill.
                    ShowMessageNoApplicationAvailable = !Applications.Any();
                });
            }
        }

        private void NotifyIsBusy(bool isBusy)
        {
            IsBusy = isBusy;
        }

        private void UpdateAllExecute()
        {
            // Only updates with a valid package receive the flag; the flag flips afterwards even
            // if no item was changed.
            foreach (var item in ApplicationUpdatesView)
            {
                if (item is ApplicationViewModel)
                {
                    var applicationVM = (ApplicationViewModel)item;
                    if (applicationVM != null && applicationVM.IsApplicationPackageValid)
                        applicationVM.ToBeUpdated = _updateAllFlag;
                }
            }

            _updateAllFlag = !_updateAllFlag;
        }

        public void BindApplicationsValidationAndTermsConfirmationChange()
        {
            // Applications created by a later reload are not subscribed until this is called
            // again.
            Applications.ToList().ForEach(a =>
            {
                a.InstallStateModified += OnInstallStateModified;
            });
        }

        public void UnbindApplicationsValidationAndTermsConfirmationChange()
        {
            Applications.ToList().ForEach(a =>
            {
                a.InstallStateModified -= OnInstallStateModified;
            });
        }

        private async void OnInstallStateModified(object sender, EventArgs e)
        {
            var app = sender as ApplicationViewModel;
            // A replan is always marked. It runs right away only when the sender is not in a
            // navigatable state; otherwise it waits for OnNavigate or for the Plan call in
            // GoForwardAsync.
            _shouldReplan = true;
            if (app != null && !app.IsInNavigatableState())
            {
                await Replan();
            }

            RefreshNavigation();
        }

        private bool ShouldNavigateToAdvancedSettings
        {
            get
            {
                // Advanced settings are needed only when a planner exists and reports a
                // server-host service deployment, and some source application is to be installed
                // or modified; a missing planner yields false.
                if (_installer.InstallationPlanner?.WillBeServerHostDeployedAsService ?? false)
                {
                    return _installer.ApplicationSource.Applications
                        .Any(a => a.InstallationState == ApplicationInstallationState.ToBeInstalled ||
                                  a.InstallationState == ApplicationInstallationState.ToBeModified);
                }

                return false;
            }
        }

        protected override async Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            RefreshNavigation();

            await Plan();

            // An invalid plan sends the user to the error list before any other check is made.
            if (!_installer.InstallationPlanner.IsValid)
            {
                NavigationService.NavigateToView<InstallationPlanErrors>(NavigationAnimation.SwipeLeft);
                return;
            }

            if (ShouldNavigateToAdvancedSettings)
            {
                NavigationService.NavigateToView<AdvancedSettings>(NavigationAnimation.SwipeLeft);
                return;
            }

            // When an elevated restart is started, the page does not navigate and only refreshes
            // its buttons.
            if (_restartManager.RestartElevatedIfNeeded(_installer.ApplicationSource))
            {
                RefreshNavigation();
                return;
            }

            NavigationService.NavigateToView<InstallationProgress>(NavigationAnimation.SwipeLeft);
        }

        protected override async Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            var applicationsToInstall = ApplicationsToInstall.ToList();

            // With nothing to install, proceeding needs at least one removal. Otherwise every
            // application to install must have agreed to the terms unless it is being modified or
            // upgraded. Example: one removal and nothing else gives true; one fresh install
            // without agreement gives false; one unagreed upgrade gives true.
            var canInstallOrRemoveApps = !applicationsToInstall.Any()
                ? ApplicationsToRemove.Any()
                // Rule: either accept terms and conditions for selected applications, or stop installation!
                : applicationsToInstall.All(a => a.HasAgreedWithTerms || a.InstallationState == ApplicationInstallationState.ToBeModified || a.InstallationState == ApplicationInstallationState.ToBeUpgraded);

            // Reset all the cached validation results
            foreach (var appVM in Applications)
            {
                // Cached results are cleared so that each application is validated again below.
                appVM.ResetValidationResult();
            }

            // All installable applications are validated concurrently; an empty list gives true
            // because All over no items is true.
            var applicationsValidationResult = (await Task.WhenAll(ApplicationsToInstall.ToList().Select(app =>
            {
                return app.ValidateAsync();
            }))).All(x => x.IsValid);

            // Rule: none of the BusyState app should continue with the installation
            return applicationsValidationResult
                && canInstallOrRemoveApps
                && !IsBusy;
        }

        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            // Back is never offered here, since CanGoBackAsync always returns false.
            throw new NotSupportedException();
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public override string ForwardCommandText
        {
            get { return Manager.Localization.LocalizedStrings.Proceed; }
        }

        /// <summary>
        /// Never assigned, so the back button text stays null on this page.
        /// </summary>
        public override string BackCommandText { get; }

        protected override bool CanShowSettings(object obj)
        {
            return !IsDataLoading && !IsBusy;
        }

        protected override bool CanRepair(object obj)
        {
            // Repair is offered only while idle and when some installed or updatable application
            // is listed.
            return !IsDataLoading && !IsBusy && (!InstalledApplicationsView.IsEmpty || !ApplicationUpdatesView.IsEmpty);
        }

        protected override async Task RepairAsync(object target)
        {
            MessageBoxResult result;

            // Pending installs or removals get a stronger warning, because repair reloads the list
            // and discards those selections.
            if (ApplicationsToInstall.Union(ApplicationsToRemove).Any())
            {
                result = MessageBox.Show(
                    Gui.Localization.LocalizedStrings.RepairWarningChanges,
                    string.Empty,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);
            }
            else
            {
                result = MessageBox.Show(
                    Gui.Localization.LocalizedStrings.RepairWarning,
                    string.Empty,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
            }

            if (result != MessageBoxResult.Yes)
            {
                RefreshNavigation();
                return;
            }

            // While busy, settings, repair and forward are all disabled; the flag is cleared in
            // the finally block even if a step throws.
            IsBusy = true;

            try
            {
                // Order matters: repair mode is set before the reload, so the reloaded list and
                // the plan made in GoForwardAsync reflect it.
                await _installer.SetRepairModeAsync(true);

                await UpdateInstallationSourceRoot();

                await GoForwardAsync(target, CancellationToken.None);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async void OnNavigate()
        {
            // Each arrival on the page replans only if install states changed since the last plan,
            // then refreshes the navigation buttons.
            await Replan();
            RefreshNavigation();
        }

        async Task Replan()
        {
            if (_shouldReplan)
            {
                await Plan();
                _shouldReplan = false;
            }
        }
    }
}
