/*
 * Backs the detail page for one application. The page shows the application's name and icon and
 * embeds an install UI taken from the application's info provider. Proceed is allowed only when
 * the terms checkbox is ticked and the provider's own validation passes. OnNavigate reads the
 * current application and discovery settings and keeps deep-cloned backups of them. Cancel
 * (GoBackAsync) unticks the terms, resets the application and writes those backups back to the
 * provider, so it depends on OnNavigate having run first. Both Proceed and Cancel end on the
 * application selection page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Eldatix.AP.Common.Serialization;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.IInstallUI;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    internal class ApplicationDetailViewModel : NavigatableViewModel
    {
        private readonly ApplicationViewModel _application;
        private readonly GlobalConfiguration _globalConfiguration;
        private IList<Setting> _applicationSettings;
        private readonly ILatestInstallUi _installUi;
        /// <summary>
        /// Copy of the application settings taken in OnNavigate; GoBackAsync hands it back to the
        /// provider to undo changes made on this page.
        /// </summary>
        private IList<Setting> _backupAppSettings;
        private IList<Setting> _discoverySettings;
        /// <summary>
        /// Discovery-registration counterpart of _backupAppSettings, restored the same way by
        /// GoBackAsync.
        /// </summary>
        private IList<Setting> _backUpDiscoverySettings;

        public ApplicationDetailViewModel(
            ApplicationViewModel application,
            INavigationService navigationService,
            GlobalConfiguration globalConfiguration)
            : base(navigationService, globalConfiguration)
        {
            _application = application;
            _globalConfiguration = globalConfiguration;

            ShowTermsAndConditionsCommand = new RelayCommand<object>(param => ShowTermsAndConditions());
            // With no application or no provider this stays null, so InstallUiElement yields null
            // and ValidateAsync uses an empty ValidationResult instead of calling the UI.
            _installUi = _application?.ApplicationInfoProvider?.InstallUi;
        }

        public string Name => _application.Name;

        public ImageSource Icon => _application.Icon.Value;

        public FrameworkElement InstallUiElement
        {
            get
            {
                // Server mode asks the install UI for its Server layout and every other mode asks
                // for Basic; GetUi is called again on every read of the property.
                return _globalConfiguration.InstallerSettings.IsServerMode ? _installUi?.GetUi(UserInterfaceType.Server) : _installUi?.GetUi(UserInterfaceType.Basic);
            }
        }

        public override string ForwardCommandText => LocalizedStrings.Proceed;

        public override string BackCommandText => LocalizedStrings.Cancel;

        public System.Windows.Input.ICommand ShowTermsAndConditionsCommand { get; set; }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    // The agreement is written through to the shared application view model, where
                    // the selection page's CanGoForwardAsync reads HasAgreedWithTerms.
                    _application.HasAgreedWithTerms = value;
                    OnPropertyChanged(() => IsChecked);
                    // Revalidation is started without being awaited, so the setter returns at
                    // once; navigation is refreshed only after validation completes, and its
                    // result is ignored.
                    ValidateAsync(CancellationToken.None).ContinueWith(t => RefreshNavigation());
                }
            }
        }

        private bool _isTermsAndConditionsVisible;

        public bool IsTermsAndConditionsVisible
        {
            get { return _isTermsAndConditionsVisible; }
            set
            {
                if (value != _isTermsAndConditionsVisible)
                {
                    _isTermsAndConditionsVisible = value;
                    OnPropertyChanged(() => IsTermsAndConditionsVisible);
                }
            }
        }

        private bool _isTesting;
        public bool IsTesting
        {
            get
            {
                return _isTesting;
            }
            set
            {
                if (value != _isTesting)
                {
                    _isTesting = value;
                    OnPropertyChanged(() => IsTesting);
                }
            }
        }

        protected override async Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            // Messages are rebuilt on the UI thread because the list is bound to the view; the
            // terms message is added first, so it comes before any provider errors.
            InvokeOnUIThread(() =>
            {
                ValidationMessages.Clear();
                if (!IsChecked)
                {
                    ValidationMessages.Add(LocalizedStrings.ConfirmTermsAndConditions);
                }
            });

            // The provider's errors are added only when its result reports IsValid false; a null
            // result adds nothing.
            var result = _installUi != null ? await _installUi?.ValidateAsync(cancellationToken) : new ValidationResult();

            if (result != null && !result.IsValid)
            {
                InvokeOnUIThread(() =>
                {
                    foreach (var message in result.Errors)
                    {
                        ValidationMessages.Add(message);
                    }
                });
            }

            // Any collected message makes the page invalid, including an unticked terms box on its
            // own; the base validation is also awaited, and both must pass.
            var isValid = !ValidationMessages.Any();
            var isBaseValid = await base.ValidateAsync(cancellationToken);
            return isValid && isBaseValid;
        }

        protected override async Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            // Proceed runs the full validation again; when it fails, the page stays open with the
            // messages shown.
            if (await ValidateAsync(cancellationToken))
            {
                var test = true;
                try
                {
                    // IsTesting is raised and then cleared on the UI thread, each change followed
                    // by a navigation refresh so bound controls see both states.
                    InvokeOnUIThread(() =>
                    {
                        IsTesting = true;
                    });
                    RefreshNavigation();
                }
                finally
                {
                    InvokeOnUIThread(() =>
                    {
                        IsTesting = false;
                    });
                    RefreshNavigation();
                }

                if (test)
                {
                    NavigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.SwipeRight);
                }
            }
        }

        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            // Unticking first also clears HasAgreedWithTerms on the application; after the reset,
            // the settings saved on entry are pushed back to the provider.
            IsChecked = false;
            _application.Reset();
            _application.ApplicationInfoProvider?.SetApplicationConfiguration(_backupAppSettings);
            _application.ApplicationInfoProvider?.SetDiscoveryRegistrations(_backUpDiscoverySettings);

            InvokeOnUIThread(() =>
            {
                ValidationMessages.Clear();
            });
            NavigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.SwipeRight);
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        private void ShowTermsAndConditions()
        {
            // The terms text is read from the lazy Value each time the popup opens.
            NavigationService.ShowPopup(LocalizedStrings.LicenseTermsAgreement, _application.TermsAndConditions.Value);
        }

        public override void OnNavigate()
        {
            base.OnNavigate();
            // Restores the checkbox from the application's stored agreement; the setter
            // revalidates only when the value actually changes.
            IsChecked = _application.HasAgreedWithTerms;
            // A missing provider or a null result becomes an empty list, so the clones below
            // always start from a list.
            _applicationSettings = new List<Setting>(_application?.ApplicationInfoProvider?.GetApplicationConfiguration() ?? Enumerable.Empty<Setting>());
            _discoverySettings = new List<Setting>(_application?.ApplicationInfoProvider?.GetDiscoveryRegistrations() ?? Enumerable.Empty<Setting>());
            // Backups are taken again on every entry to the page, so Cancel reverts only changes
            // made since the latest navigation here.
            _backupAppSettings = _applicationSettings.DeepClone();
            _backUpDiscoverySettings = _discoverySettings.DeepClone();
        }
    }
}
