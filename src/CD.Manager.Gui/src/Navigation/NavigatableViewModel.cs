/*
 * Base class for page view models shown by the navigation service. Forward and back are async
 * commands bound to abstract members that each page supplies. Repair and settings stay disabled
 * unless a subclass overrides their predicates. The privacy policy popup is always available and
 * loads an embedded RTF chosen by the configured installer language. RefreshNavigation re-queries
 * the enabled state of all four commands on the UI thread, and ValidateAsync calls it before
 * notifying bindings that the validation messages changed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Eldatix.CD.Core.UI;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.ViewModels;
using Eldatix.CD.Manager.Gui.Views;

namespace Eldatix.CD.Manager.Gui.Navigation
{
    public abstract class NavigatableViewModel : ViewModelBase
    {
        protected readonly INavigationService NavigationService;
        private readonly GlobalConfiguration _globalConfiguration;
        private bool _isElevationRequired;
        private BitmapSource _shieldIcon;
        private ObservableCollection<string> _validationMessages;

        protected NavigatableViewModel(INavigationService navigationService, GlobalConfiguration globalConfiguration)
        {
            NavigationService = navigationService;
            _globalConfiguration = globalConfiguration;
            // Forward and back have async predicates, so RefreshNavigation updates them through
            // ReevaluateExecuteChanged, while the relay commands use RaiseCanExecuteChanged.
            ForwardCommand = new AsyncCommand<object>(ExecuteMode.ReevaluateCanExecute, GoForwardAsync, CanGoForwardAsync);
            BackCommand = new AsyncCommand<object>(ExecuteMode.ReevaluateCanExecute, GoBackAsync, CanGoBackAsync);
            RepairCommand = new RelayCommand<object>((o) => { RepairAsync(o); }, CanRepair);
            ShowSettingsCommand = new RelayCommand<object>(ShowSettings, CanShowSettings);
            // The privacy policy predicate is constant, so that command is always enabled.
            ShowPrivacyPolicyCommand = new RelayCommand<object>(ShowPrivacyPolicy, (param) => true);
            ValidationMessages = new ObservableCollection<string>();
        }

        public string Version { get { return Join(ManagerVersion, InstallerVersion, " / "); } }
        /// <summary>
        /// The localized texts are formatted with the two version strings and put on separate lines
        /// for the tooltip.
        /// </summary>
        public string VersionTooltip { get { return Join(string.Format(LocalizedStrings.ManagerVersion, ManagerVersion), string.Format(LocalizedStrings.InstallerVersion, InstallerVersion), Environment.NewLine); } }

        private string ManagerVersion
        {
            get
            {
                // Reads the version of the assembly that holds this code, not the entry assembly's
                // version.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        private string InstallerVersion
        {
            get
            {
                return DeploymentEnvironment.InstallerVersion;
            }
        }

        public UserControl Control { get; set; }
        public AsyncCommand<object> ForwardCommand { get; set; }
        public AsyncCommand<object> BackCommand { get; set; }
        public RelayCommand<object> RepairCommand { get; set; }
        public RelayCommand<object> ShowSettingsCommand { get; set; }
        public RelayCommand<object> ShowPrivacyPolicyCommand { get; set; }
        public virtual bool ShowElevationIcon
        {
            get
            {
                return _isElevationRequired;
            }
            set
            {
                _isElevationRequired = value;
                OnPropertyChanged<bool>(() => ShowElevationIcon);
            }
        }

        public BitmapSource ShieldIcon
        {
            get
            {
                // The icon is created on the first read and cached in the field after that.
                return _shieldIcon ?? (_shieldIcon = UacShieldIconFactory.GetUacShieldIcon());
            }
        }

        public ObservableCollection<string> ValidationMessages
        {
            get
            {
                return _validationMessages;
            }
            set
            {
                // This is a reference comparison, so assigning the same collection raises no
                // change notification.
                if (value != _validationMessages)
                {
                    _validationMessages = value;
                    OnPropertyChanged(() => ValidationMessages);
                }
            }
        }

        /// <summary>
        /// The base version always reports success. Re-raising ValidationMessages makes bindings
        /// read the collection again, which the setter would not do for the same instance.
        /// </summary>
        protected virtual Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            RefreshNavigation();
            InvokeOnUIThread(() =>
            {
                OnPropertyChanged(() => ValidationMessages);
            });
            return Task.FromResult(true);
        }

        protected abstract Task GoForwardAsync(object target, CancellationToken cancellationToken);
        protected abstract Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken);

        protected abstract Task GoBackAsync(object target, CancellationToken cancellationToken);
        protected abstract Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken);

        public abstract string ForwardCommandText { get; }
        public abstract string BackCommandText { get; }

        /// <summary>
        /// The default repair does nothing, and CanRepair returning false keeps the repair command
        /// disabled unless a subclass overrides both.
        /// </summary>
        protected virtual Task RepairAsync(object target)
        {
            return Task.CompletedTask;
        }

        protected virtual bool CanRepair(object target)
        {
            return false;
        }

        private void ShowSettings(object obj)
        {
            NavigationService.NavigateToView<Settings>(NavigationAnimation.SwipeLeft);
        }

        private void ShowPrivacyPolicy(object obj)
        {
            NavigationService.ShowPopup(LocalizedStrings.PrivacyPolicy, LoadPrivacyPolicy());
        }

        private FrameworkElement LoadPrivacyPolicy()
        {
            // Uses the assembly that defines the concrete subclass, so the resource is looked up
            // there.
            Assembly managerAssembly = Assembly.GetAssembly(GetType());
            string resourcename = GetPrivacyPolicyResourceName(managerAssembly);

            using (Stream stream = managerAssembly.GetManifestResourceStream(resourcename))
            {
                var textbox = new RichTextBox
                {
                    BorderThickness = new Thickness(0)
                };

                // Loads the RTF stream into the empty document of the new RichTextBox.
                textbox.Selection.Load(stream, DataFormats.Rtf);
                // Returning an element rather than a string makes PopUpWindow show its element
                // area.
                return new Grid
                {
                    Children = { textbox }
                };
            }
        }

        private string GetPrivacyPolicyResourceName(Assembly managerAssembly)
        {
            // Formatting the culture with {0} inserts its name, so "fr-FR" looks for
            // PrivacyPolicy_fr-FR.rtf. If no such resource exists, the unsuffixed file is used
            // instead.
            var ci = new System.Globalization.CultureInfo(_globalConfiguration.InstallerSettings.Language);

            string defaultLanguage = "Eldatix.CD.Manager.Gui.PrivacyPolicy.PrivacyPolicy.rtf";
            string localizedLanguage = String.Format("Eldatix.CD.Manager.Gui.PrivacyPolicy.PrivacyPolicy_{0}.rtf", ci);

            if(managerAssembly.GetManifestResourceInfo(localizedLanguage) == null)
            {
                localizedLanguage = defaultLanguage;
            }

            return localizedLanguage;
        }

        protected virtual bool CanShowSettings(object obj)
        {
            return false;
        }

        public virtual void OnNavigate()
        {
        }

        /// <summary>
        /// Marshalled to the UI thread so it can be called from async validation or navigation code
        /// running elsewhere.
        /// </summary>
        protected void RefreshNavigation()
        {
            InvokeOnUIThread(() =>
            {
                ForwardCommand.ReevaluateExecuteChanged();
                BackCommand.ReevaluateExecuteChanged();
                ShowSettingsCommand.RaiseCanExecuteChanged();
                RepairCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(() => ForwardCommand);
                OnPropertyChanged(() => BackCommand);
                OnPropertyChanged(() => ShowSettingsCommand);
                OnPropertyChanged(() => RepairCommand);
            });
        }

        /// <summary>
        /// Drops the separator when either side is null or empty. If both are empty, value2 is
        /// returned unchanged.
        /// </summary>
        private static string Join(string value1, string value2, string separator)
        {
            if (string.IsNullOrEmpty(value1))
            {
                return value2;
            }
            if (string.IsNullOrEmpty(value2))
            {
                return value1;
            }
            return value1 + separator + value2;
        }
    }
}
