using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Modules.Common;

namespace Eldatix.CD.Admin.Client.ViewModels
{
    /// <summary>
    /// VM for MainWindow.xaml: puts the navigation into its region, shows the progress of the running
    /// operation (busy from OperationStarted to OperationFinished) and opens help on F1.
    /// </summary>
    [Export]
    public class MainWindowViewModel : ViewModelBase
    {
        private string _statusMessage;
        private int _currentStep;
        private int _totalSteps;
        private bool _isLastOperationFailed;

        [ImportingConstructor]
        public MainWindowViewModel(IEventAggregator eventAggregator, IHelpProvider helpProvider, IRegionManager regionManager, LanguageViewModel languageViewModel)
            : base(eventAggregator, helpProvider)
        {
            LanguageData = languageViewModel;
            Version = AdveonInstallInfoHelper.GetAdminClientInstalledVersion();
            HelpCommand = new DelegateCommand<string>(parameter => OpenHelpWindow?.Invoke(parameter));
            regionManager.RegisterViewWithRegion(RegionNames.NavigationRegion, typeof(CommonNavigationView));

            eventAggregator.GetEvent<OperationStarted>().Subscribe(message => InvokeOnUIThread(() =>
            {
                IsBusy = true;
                IsLastOperationFailed = false;
                TotalSteps = message.TotalSteps;
                CurrentStep = 0;
                StatusMessage = message.StepMessage;
            }));
            eventAggregator.GetEvent<OperationProgress>().Subscribe(message => InvokeOnUIThread(() =>
            {
                CurrentStep = message.CurrentStep;
                StatusMessage = message.StepMessage;
            }));
            eventAggregator.GetEvent<OperationFinished>().Subscribe(message => InvokeOnUIThread(() =>
            {
                IsBusy = false;
                IsLastOperationFailed = !message.IsSuccess;
                if (message.IsSuccess)
                {
                    CurrentStep = TotalSteps;
                }

                StatusMessage = message.StepMessage;
            }));
        }

        /// <summary>
        /// Set by the main window, so help opens without the view model holding a window.
        /// </summary>
        public Action<string> OpenHelpWindow { get; set; }

        public DelegateCommand<string> HelpCommand { get; private set; }

        public LanguageViewModel LanguageData { get; }

        public string Version { get; }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { if (_statusMessage != value) { _statusMessage = value; OnPropertyChanged(() => StatusMessage); } }
        }

        public int CurrentStep
        {
            get { return _currentStep; }
            set { if (_currentStep != value) { _currentStep = value; OnPropertyChanged(() => CurrentStep); } }
        }

        public int TotalSteps
        {
            get { return _totalSteps; }
            set { if (_totalSteps != value) { _totalSteps = value; OnPropertyChanged(() => TotalSteps); } }
        }

        public bool IsLastOperationFailed
        {
            get { return _isLastOperationFailed; }
            set { if (_isLastOperationFailed != value) { _isLastOperationFailed = value; OnPropertyChanged(() => IsLastOperationFailed); } }
        }
    }
}
