/*
 * Runs the last wizard page, shown after an installation ends. When the page is entered,
 * OnNavigate reads the success flag and the message from the result service. On success it also
 * builds a review list from the application selection. The forward button does one of two things,
 * chosen in the constructor from the installer's restart flag: it asks the user whether to restart
 * Windows, or it applies the delayed changes and shuts the application down. Declining the restart
 * switches the button to the shutdown action. Going back is not allowed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Services;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    class InstallationCompleteViewModel : NavigatableViewModel
    {
        private readonly ApplicationSelectionViewModel _applicationSelection;
        private readonly IInstallationResultService _installationResultService;
        private readonly IInstaller _installer;
        private readonly RestartManager _restartManager;
        private bool _wasInstallationSuccessful;
        private string _instalationResultMessage;
        /// <summary>
        /// Action run by the forward button, always set together with _forwardCommandText so the
        /// button's caption matches what it does.
        /// </summary>
        private Action _goForwardAction;
        private string _forwardCommandText;
        private ObservableCollection<ApplicationViewModel> _installedApplications;

        [ImportingConstructor]
        public InstallationCompleteViewModel(INavigationService navigationService, 
            ApplicationSelectionViewModel applicationSelection,
            IInstallationResultService installationResultService,
            IInstaller installer,
            GlobalConfiguration globalConfiguration,
            RestartManager restartManager) :
            base(navigationService, globalConfiguration)
        {
            _applicationSelection = applicationSelection;
            _installationResultService = installationResultService;
            _installer = installer;
            _restartManager = restartManager;
            SaveLogsCommand = new RelayCommand<object>(SaveLogs, CanSaveLogs);

            // The restart flag is read once, here; after this the button changes only when the
            // user declines the restart prompt.
            if (WindowsRestartRequired)
            {
                SetRestartButton();
            }
            else
            {
                SetShutdownButton();
            }
        }

        private void SetRestartButton()
        {
            _goForwardAction = ShowRestartPrompt;
            _forwardCommandText = LocalizedStrings.WindowsRestartButtonText;
            OnPropertyChanged();
        }

        private void SetShutdownButton()
        {
            _goForwardAction = ApplicationShutdown;
            _forwardCommandText = LocalizedStrings.Finish;
            OnPropertyChanged();
        }

        /// <summary>
        /// Yes restarts Windows at once with no further prompt. No turns the button into Finish, so
        /// the next forward click shuts down instead of asking again.
        /// </summary>
        private void ShowRestartPrompt()
        {
            if (MessageBox.Show(LocalizedStrings.WindowsRestartPromptText, LocalizedStrings.WindowsRestartPromptCaption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                _restartManager.RestartWindowsNowNoPrompt();
            }
            else
            {
                SetShutdownButton();
            }
        }

        private void ApplicationShutdown()
        {
            // Delayed installer changes are applied before the application exits, because nothing
            // in this class runs after Shutdown.
            _installer.ApplyDelayedChanges();
            Application.Current.Shutdown();
        }
        
        public bool WasInstallationSuccessful
        {   
            get { return _wasInstallationSuccessful; }
            set
            {
                if (_wasInstallationSuccessful == value)
                {
                    return;
                }

                _wasInstallationSuccessful = value;
                // Only the title change is raised, because the title is computed from this flag
                // rather than stored.
                OnPropertyChanged(() => InstalationResultTitle);
            }
        }

        public string InstalationResultTitle { get
        {
            return WasInstallationSuccessful ? LocalizedStrings.Congratulations : LocalizedStrings.Error;
        } }

        public string InstalationResultMessage
        {
            get
            {
                // On success the stored message is ignored and fixed localized text is shown; on
                // failure the message from the result service is shown.
                return WasInstallationSuccessful ? LocalizedStrings.ProcessCompletedSuccesful : _instalationResultMessage;
            }
            set { _instalationResultMessage = value; OnPropertyChanged(() => InstalationResultMessage); }
        }

        public ObservableCollection<ApplicationViewModel> ApplicationsReview
        {
            get
            {
                // Created on first read so that bindings get an empty collection rather than null
                // before OnNavigate fills it.
                return _installedApplications ?? (_installedApplications = new ObservableCollection<ApplicationViewModel>());
            }
        }

        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            // Sent to the UI thread because both possible actions either show a MessageBox or shut
            // the application down.
            InvokeOnUIThread(() => _goForwardAction());
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            // Paired with CanGoBackAsync returning false, since the finished installation cannot
            // be stepped back into.
            throw new NotSupportedException();
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public override string ForwardCommandText
        {
            get { return _forwardCommandText; }
        }

        public override string BackCommandText
        {
            get { return LocalizedStrings.Back; }
        }

        public override void OnNavigate()
        {
            OnPropertyChanged();
            // The flag is set before the message because the message getter reads the flag, so the
            // change raised for the message already reflects the result.
            WasInstallationSuccessful = _installationResultService.GetInstallationSuccessful();
            InstalationResultMessage = _installationResultService.GetInstallationMessage();
            if (WasInstallationSuccessful)
            {
                // Union removes duplicates using default equality, so an application that is in
                // more than one list appears once. A new collection replaces the field, which is
                // why the change for ApplicationsReview is raised. On failure the earlier list is
                // left as it was.
                _installedApplications = new ObservableCollection<ApplicationViewModel>(_applicationSelection.ApplicationsToInstall
                    .Union(_applicationSelection.ApplicationsToModify)
                    .Union(_applicationSelection.ApplicationsToRemove));
                OnPropertyChanged(() => ApplicationsReview);
            }
        }
        
        public bool WindowsRestartRequired
        {
            get { return _installer.IsWindowsRestartRequired; }
        }

        public RelayCommand<object> SaveLogsCommand { get; set; }

        private void SaveLogs(object target)
        {
            // Opens the save-logs dialog with a localized title and null as the second argument.
            NavigationService.ShowSaveLogs(LocalizedStrings.SaveLogs, null);
        }

        private bool CanSaveLogs(object target)
        {
            return true;
        }
    }
}
