/*
 * Drives the progress page while the installer applies its changes. OnNavigate hides the language
 * settings, subscribes five handlers to installer events and runs ApplyChanges as an awaited task
 * with the caller's UI culture. It then unsubscribes the handlers in a finally block. Started sets
 * the operation count, each ProgressStep moves the counter up by one, and ProgressMessage and
 * SetProgressType update the text and the bar mode. Completed fills the bar, stores the result in
 * the result service and navigates to the completion page on the UI thread. Navigation in both
 * directions is disabled while this page is shown.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Services;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Installation;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    class InstallationProgressViewModel : NavigatableViewModel
    {
        /// <summary>
        /// Protected so that subclasses can reach the installer and the selection, together with
        /// the virtual InstallationCompleted.
        /// </summary>
        protected readonly IInstaller Installer;
        private readonly IInstallationResultService _installationResultService;
        protected readonly ApplicationSelectionViewModel ApplicationSelectionViewModel;
        private readonly LanguageViewModel _languageData;
        private string _progressMessage;
        private int _operationsCount;
        private int _currentProgress;
        private bool _isBusy;
        private bool _isIndeterminate;

        [ImportingConstructor]
        public InstallationProgressViewModel(INavigationService navigationService, IInstaller installer, 
            IInstallationResultService installationResultService, ApplicationSelectionViewModel applicationSelectionViewModel, 
            InstallationSummaryViewModel installationSummaryViewModel, LanguageViewModel languageData, GlobalConfiguration globalConfiguration) : 
            base(navigationService, globalConfiguration)
        {
            Summary = installationSummaryViewModel;
            Installer = installer;
            _installationResultService = installationResultService;
            ApplicationSelectionViewModel = applicationSelectionViewModel;
            _languageData = languageData;
            // The counter starts at zero; Start leaves it as it is, and it only moves through
            // IncrementCurrentProgress and Finish.
            _currentProgress = 0;
        }

        public InstallationSummaryViewModel Summary { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                if (_isIndeterminate == value)
                {
                    return;
                }

                _isIndeterminate = value;
                OnPropertyChanged(() => IsIndeterminate);
            }
        }

        public int OperationsCount
        {
            get { return _operationsCount; }
            set
            {
                if (_operationsCount == value)
                {
                    return;
                }

                _operationsCount = value;
                OnPropertyChanged(() => OperationsCount);
            }
        }

        /// <summary>
        /// Read-only for bindings; the change notification is raised by the methods that modify the
        /// backing field.
        /// </summary>
        public int CurrentProgress
        {
            get { return _currentProgress; }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                if (_progressMessage == value)
                {
                    return;
                }

                _progressMessage = value;
                OnPropertyChanged(() => ProgressMessage);
            }
        }

        public void IncrementCurrentProgress()
        {
            _currentProgress++;
            OnPropertyChanged(() => CurrentProgress);
        }

        /// <summary>
        /// Called from the installer's Started event with the total number of operations; it also
        /// clears any leftover message.
        /// </summary>
        public void Start(int operationsCount)
        {
            OperationsCount = operationsCount;
            ProgressMessage = string.Empty;
            IsBusy = true;
        }
        
        public void Finish()
        {
            // Fills the bar when the installer reports fewer steps than announced. For example,
            // with 7 of 10 steps reported, the counter is set to 10. If the counter is already at
            // or above the count, it is left alone.
            if (_currentProgress < _operationsCount)
            {
                _currentProgress = _operationsCount;
                OnPropertyChanged(() => CurrentProgress);
            }
            IsBusy = false;
        }

        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Neither caption is ever assigned, so both stay null because the page has no navigation
        /// buttons.
        /// </summary>
        public override string ForwardCommandText { get; }
        
        public override string BackCommandText { get; }

        public override async void OnNavigate()
        {
            OnPropertyChanged();
            // The handlers are kept in locals so that the finally block can remove the same
            // delegate instances it added.
            EventHandler<int> started = (sender, i) => { Start(i); };
            EventHandler<InstallationResult> completed = (sender, s) => { InstallationCompleted(s); };
            EventHandler progressStep = (sender, args) => { IncrementCurrentProgress(); };
            EventHandler<string> progressMessage = (sender, s) => { InstallationMessage(s); };
            EventHandler<ProgressType> setProgressType = (sender, args) => { SetProgressType(args); };

            try
            {
                IsBusy = true;
                // The language can't be changed during installation; this page does not make the
                // setting visible again.
                _languageData.IsLanguageSettingsVisible = false;
                Installer.Started += started;
                Installer.Completed += completed;
                Installer.ProgressStep += progressStep;
                Installer.ProgressMessage += progressMessage;
                Installer.SetProgressType += setProgressType;

                // The UI culture is captured on the calling thread and assigned on the worker
                // thread, so that the installer's localized messages use the language chosen in
                // the wizard.
                var currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                await Task.Factory.StartNew(() =>
                {
                    Thread.CurrentThread.CurrentUICulture = currentCulture;
                    Installer.ApplyChanges();
                });
            }
            finally
            {
                // Unsubscribing in finally runs even if ApplyChanges throws, so later installer
                // events no longer reach this page.
                Installer.Started -= started;
                Installer.Completed -= completed;
                Installer.ProgressStep -= progressStep;
                Installer.ProgressMessage -= progressMessage;
                Installer.SetProgressType -= setProgressType;
                IsBusy = false;
            }
        }

        protected virtual void InstallationCompleted(InstallationResult result)
        {
            Finish();
            _installationResultService.SetInstallationResult(result);
            // Event handlers run on whatever thread raises the event, so navigation is sent to the
            // UI thread.
            InvokeOnUIThread(() => NavigationService.NavigateToView<InstallationComplete>(NavigationAnimation.None));
        }
        
        private void InstallationMessage(string message)
        {
            ProgressMessage = message;
        }

        private void SetProgressType(ProgressType type)
        {
            // Any progress type other than Indeterminate gives a determinate bar.
            IsIndeterminate = type == ProgressType.Indeterminate;
        }
    }
}
