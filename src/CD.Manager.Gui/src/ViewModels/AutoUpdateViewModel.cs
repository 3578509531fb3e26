/*
 * Runs an unattended update: AutomaticInstaller plans against the application source wrapped in
 * UpdateAllApplicationsProxy, every affected application that is not being removed is validated,
 * and only then does the view move on to the inherited installation progress flow. Any exception
 * from planning or validation marks the run as done and is rethrown as a CriticalException. When
 * installation completes, a failure with the error dialog allowed keeps the view open showing the
 * message; every other outcome goes to FinishExecute, which may offer a Windows restart and then
 * shuts the application down.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Services;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner.Proxies;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    internal class AutoUpdateViewModel : InstallationProgressViewModel
    {
        private readonly IInstaller _installer;
        private readonly AutomaticInstaller _automaticInstaller;
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly RestartManager _restartManager;

        [ImportingConstructor]
        public AutoUpdateViewModel(INavigationService navigationService,
            IInstaller installer, IInstallationResultService installationResultService,
            ApplicationSelectionViewModel applicationSelectionViewModel,
            AutomaticInstaller automaticInstaller,
            InstallationSummaryViewModel installationSummaryViewModel,
            LanguageViewModel languageData,
            GlobalConfiguration globalConfiguration,
            RestartManager restartManager)
            : base(navigationService, installer, installationResultService, applicationSelectionViewModel, installationSummaryViewModel, languageData, globalConfiguration)
        {
            _installer = installer;
            _automaticInstaller = automaticInstaller;
            _globalConfiguration = globalConfiguration;
            _restartManager = restartManager;

            FinishCommand = new RelayCommand<object>(param => FinishExecute());
        }
        
        public ICommand FinishCommand { get; set; }

        /// <summary>
        /// Planning must come before validation, because ValidateAsync reads the affected
        /// applications from the planned source; OnNavigate is reached only if both succeed.
        /// </summary>
        public async Task RunAutoUpdate()
        {
            try
            {
                await _automaticInstaller.Plan(GetApplicationSourceProxy);
                await ValidateAsync();
            }
            catch (Exception e)
            {
                // Sets the field directly, so no PropertyChanged is raised for IsAutoUpdateDone
                // here.
                _isAutoUpdateDone = true;
                // An existing CriticalException is rethrown with its stack intact; any other
                // exception is wrapped, keeping it as the inner exception.
                if (e is CriticalException)
                {
                    throw;
                }
                
                throw new CriticalException(e.Message, e);
            }
            OnNavigate();
        }

        /// <summary>
        /// Validates each affected application in turn and throws once, after all of them, so a
        /// single error lists every invalid application. Example: app A with errors e1 and e2 adds
        /// "A", " - e1", " - e2" and a blank line.
        /// </summary>
        private async Task ValidateAsync()
        {
            // Temporary view models are built for validation only, and their busy callback drives
            // this view model's IsBusy.
            var affectedApps = _automaticInstaller.ApplicationSource.GetAffectedApplications().Where(app => app.InstallationState != ApplicationInstallationState.ToBeRemoved).Select(app=> new ApplicationViewModel(app, NavigationService, _globalConfiguration, isBusy => IsBusy = isBusy)).ToList();

            var areAllAppsValid = true;
            StringBuilder errorMessage = new StringBuilder();

            foreach (var app in affectedApps)
            {
                var result = await app.ValidateAsync();
                if (!result.IsValid)
                {
                    areAllAppsValid = false;
                    errorMessage.AppendLine(app.Name);

                    foreach (var validationAppMessage in result.Errors)
                    {
                        errorMessage.AppendLine(" - " + validationAppMessage);
                    }

                    errorMessage.AppendLine();
                }
            }

            if (!areAllAppsValid)
            {
                throw new CriticalException(errorMessage.ToString());
            }
        }

        /// <summary>
        /// Passed to Plan as a factory that wraps the source the installer provides.
        /// </summary>
        private IApplicationSource GetApplicationSourceProxy(IApplicationSource applicationSource)
        {
            return new UpdateAllApplicationsProxy(applicationSource);
        }

        private bool _isAutoUpdateDone;

        public bool IsAutoUpdateDone
        {
            get { return _isAutoUpdateDone; }
            set
            {
                if (value != _isAutoUpdateDone)
                {
                    _isAutoUpdateDone = value;
                    OnPropertyChanged(() => IsAutoUpdateDone);
                }
            }
        }

        private bool _isAutoUpdateFailed;

        public bool IsAutoUpdateFailed
        {
            get { return _isAutoUpdateFailed; }
            set
            {
                if (value != _isAutoUpdateFailed)
                {
                    _isAutoUpdateFailed = value;
                    OnPropertyChanged(() => IsAutoUpdateFailed);
                }
            }
        }

        /// <summary>
        /// A failed result shows its message and waits for FinishCommand only when
        /// SuppressErrorDialog is off; success, or failure with suppression on, finishes at once.
        /// </summary>
        protected override void InstallationCompleted(InstallationResult result)
        {
            IsAutoUpdateFailed = result.InstallationResultType == InstallationResultType.Failed;

            if (IsAutoUpdateFailed && !_globalConfiguration.InstallerSettings.SuppressErrorDialog)
            {
                IsBusy = false;
                IsAutoUpdateDone = true;
                ProgressMessage = result.Message;
            }
            else
            {
                FinishExecute();
            }
        }
        
        /// <summary>
        /// Runs on the UI thread; when a restart is required, the question defaults to No, Yes
        /// restarts without a further prompt, and in both cases the application shuts down with
        /// exit code 0.
        /// </summary>
        private void FinishExecute()
        {
            InvokeOnUIThread(() =>
            {
                if (_installer.IsWindowsRestartRequired)
                {
                    var caption = LocalizedStrings.WindowsRestartPromptCaption;
                    if (MessageBox.Show(LocalizedStrings.WindowsRestartRequiredAfterAutoUpdate, caption,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        _restartManager.RestartWindowsNowNoPrompt();
                    }
                }

                Application.Current.Shutdown();
            });
        }
    }
}
