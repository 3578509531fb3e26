/*
 * Wraps one application's ApplicationInfoProvider for binding: it exposes name, version, icon,
 * terms and error messages, and turns the install, repair, uninstall and update commands into a
 * planned installation state stored on the provider. Every ToBe* setter and Reset write that state
 * through SetInstallationState, raise InstallStateModified and then refresh all five state
 * properties, since each is read from the same provider value and changing one can flip the
 * others. Install, repair and, when the manifest requires the installer UI, update also prepare a
 * lazily created ApplicationDetailViewModel and navigate to its view. Validation results are kept
 * here and merged into ErrorMessages with package-state and platform errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using ValidationResult = Eldatix.CD.Deployment.Contract.ValidationResult;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    internal class ApplicationViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Owner's busy-indicator callback; command handlers that navigate call it with true first
        /// and with false in a finally block, so the indicator is cleared even when navigation
        /// throws.
        /// </summary>
        private readonly Action<bool> _notifyIsBusy;

        private bool _isHighlited;

        public event EventHandler TermsConfirmationChanged;
        public event EventHandler IsCheckedChanged;
        /// <summary>
        /// Raised after every change of planned state, from the ToBe* setters and from Reset,
        /// before the PropertyChanged notifications for those properties.
        /// </summary>
        public event EventHandler InstallStateModified;

        public ApplicationInfoProvider ApplicationInfoProvider { get; }

        /// <summary>
        /// Null until ValidateAsync or ResetValidationResult runs; ErrorMessages treats null as
        /// having no validation errors.
        /// </summary>
        public ValidationResult ValidationResult { get; private set; }

        public RelayCommand<object> InstallApplicationCommand { get; set; }
        public RelayCommand<object> ShowLicenceTermsCommand { get; set; }
        public RelayCommand<object> RepairApplicationCommand { get; set; }
        public RelayCommand<object> UninstallApplicationCommand { get; set; }
        public RelayCommand<object> UpdateApplicationCommand { get; set; }
        /// <summary>
        /// Created on the first command that needs the detail page and reused afterwards, so every
        /// navigation to the detail view shares one detail view model.
        /// </summary>
        private readonly Lazy<ApplicationDetailViewModel> _appDetailViewModel;

        public ApplicationViewModel(ApplicationInfoProvider appInfoProvider, INavigationService navigationService, GlobalConfiguration globalConfiguration, Action<bool> notifyIsBusy)
        {
            _navigationService = navigationService;
            _notifyIsBusy = notifyIsBusy;
            ApplicationInfoProvider = appInfoProvider;

            InstallApplicationCommand = new RelayCommand<object>(param => InstallApplicationExecute());
            RepairApplicationCommand = new RelayCommand<object>(param => RepairApplicationExecute());
            UninstallApplicationCommand = new RelayCommand<object>(param => UninstallApplicationExecute());
            UpdateApplicationCommand = new RelayCommand<object>(param => UpdateApplicationExecute());
            ShowLicenceTermsCommand = new RelayCommand<object>(param => ShowLicenceTermsExecute());

            // Both streams are opened only on the first read of Value, and the result, including
            // null, is kept for later reads.
            Icon = new Lazy<ImageSource>(LoadIcon);
            TermsAndConditions = new Lazy<FrameworkElement>(LoadTermsAndConditions);

            _appDetailViewModel = new Lazy<ApplicationDetailViewModel>(() => new ApplicationDetailViewModel(this, _navigationService, globalConfiguration));
        }

        /// <summary>
        /// Builds a new list on every read, in a fixed order: at most one package-state message,
        /// then platform validation errors, then errors from the last validation if it failed.
        /// Example: a package in DownloadError whose platform check reports two errors yields three
        /// messages, download error first.
        /// </summary>
        public IList<string> ErrorMessages
        {
            get
            {
                var errorMessages = new List<string>();
                switch (ApplicationInfoProvider.PackageState)
                {
                    case PackageState.InvalidSignature:
                        errorMessages.Add(LocalizedStrings.InvalidSignatureError);
                        break;
                    case PackageState.SignatureValidationError:
                        errorMessages.Add(LocalizedStrings.SignatureValidationError);
                        break;
                    case PackageState.DownloadError:
                        errorMessages.Add(LocalizedStrings.PackageDownloadError);
                        break;
                }

                // Platform validation is run again on every read, not cached here.
                if (!ApplicationInfoProvider.PlatformValidation.Validate())
                {
                    errorMessages.AddRange(ApplicationInfoProvider.PlatformValidation.Errors);
                }

                if (ValidationResult?.IsValid == false)
                {
                    foreach (var error in ValidationResult.Errors)
                    {
                        errorMessages.Add(error);
                    }
                }

                return errorMessages;
            }
        }

        /// <summary>
        /// Platform validation must pass first; after that only the states Valid and
        /// ValidSupportsOnlyUninstallation count as valid, so signature and download errors give
        /// false.
        /// </summary>
        public bool IsApplicationPackageValid
        {
            get
            {
                if (!ApplicationInfoProvider.PlatformValidation.Validate())
                {
                    return false;
                }
                return ApplicationInfoProvider.PackageState == PackageState.Valid || IsOnlyUninstallSupported;
            }
        }

        public bool IsOnlyUninstallSupported
        {
            get { return ApplicationInfoProvider.PackageState == PackageState.ValidSupportsOnlyUninstallation; }
        }

        public Lazy<ImageSource> Icon { get; }
        public Lazy<FrameworkElement> TermsAndConditions { get; }

        /// <summary>
        /// Returns null when the provider supplies no icon stream.
        /// </summary>
        private ImageSource LoadIcon()
        {
            using (var iconStream = ApplicationInfoProvider.GetIconStream())
            {
                if (iconStream == null)
                {
                    return null;
                }
                // OnLoad decodes the whole image now, which is required because the using block
                // disposes the stream as soon as Create returns.
                return BitmapFrame.Create(iconStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        /// <summary>
        /// The format is chosen by the extension of the manifest's Disclaimer, lowercased, so
        /// "Terms.RTF" is read as RTF; a missing manifest or disclaimer gives an empty extension,
        /// and every extension other than ".rtf" yields null.
        /// </summary>
        private FrameworkElement LoadTermsAndConditions()
        {
            using (var termsStream = ApplicationInfoProvider.GetTermsAndConditionsStream())
            {
                if (termsStream == null)
                {
                    return null;
                }

                var extension = Path.GetExtension(ApplicationInfoProvider.ApplicationManifest?.Disclaimer ?? "").ToLowerInvariant();
                {
                    switch (extension)
                    {
                        case ".rtf":
                            return LoadTermsAndConditionsFromRtf(termsStream);
                    }
                    
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs inside the caller's using block, so the stream is still open while Selection.Load
        /// reads the RTF into the empty box; the borderless box is returned inside a Grid.
        /// </summary>
        private FrameworkElement LoadTermsAndConditionsFromRtf(Stream stream)
        {
            var richTextBox = new RichTextBox{ BorderThickness = new Thickness(0) };
            richTextBox.Selection.Load(stream, DataFormats.Rtf);

            return new Grid
            {
                Children =
                    {
                        richTextBox
                    }
            };
        }

        public ApplicationManifest ApplicationManifest => ApplicationInfoProvider.ApplicationManifest;

        /// <summary>
        /// Both names fall back to the provider's Id when no manifest is available; ShortName uses
        /// the manifest's Id, not its Name.
        /// </summary>
        public string Name => ApplicationManifest?.Name ?? ApplicationInfoProvider.Id;
        public string ShortName => ApplicationManifest?.Id ?? ApplicationInfoProvider.Id;

        public Version Version => ApplicationManifest?.Version ?? ApplicationInfoProvider.Version;

        public ApplicationInstallationState InstallationState => ApplicationInfoProvider.InstallationState;

        /// <summary>
        /// False when the manifest is missing; it decides whether an update needs the detail page.
        /// </summary>
        public bool ApplicationDetailAlwaysRequired => ApplicationInfoProvider.ApplicationManifest?.AlwaysRequireInstallerUi ?? false;

        public bool IsHighlited
        {
            get { return _isHighlited; }
            set
            {
                if (_isHighlited != value)
                {
                    _isHighlited = value;
                    OnPropertyChanged(() => IsHighlited);
                }
            }
        }

        private bool? _isChecked;
        /// <summary>
        /// The setter has no equality check, so every assignment, even of the current value, raises
        /// TermsConfirmationChanged and IsCheckedChanged, notifies IsChecked and sets IsHighlited
        /// to true.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                OnPropertyChanged(() => InstallationState);
                
                _isChecked = value;
                OnTermsConfirmationChanged();

                IsHighlited = true;
                OnPropertyChanged(() => IsChecked);
                if (IsCheckedChanged != null)
                {
                    OnCheckedChanged();
                }
            }
        }

        protected virtual void OnTermsConfirmationChanged()
        {
            TermsConfirmationChanged?.Invoke(this, EventArgs.Empty);
        }

        public string UninstallTitle => string.Format(LocalizedStrings.UninstallApp, Name);
        public string UninstallDescription => Name + " " + LocalizedStrings.UninstallFromControlPanel;

        public string InstallTitle => string.Format(LocalizedStrings.InstallApp, Name);
        public string ModifyTitle => string.Format(LocalizedStrings.ModifyApp, Name);
        
        public string UpgradeTitle => string.Format(LocalizedStrings.UpgradeApp, Name);
        public string NotInstalledInfo => string.Format(LocalizedStrings.NoVersionOfAppInstalled, Name);

        private bool _hasAgreedWithTerms;
        /// <summary>
        /// Listeners are told only through TermsConfirmationChanged and only when the value
        /// differs; setting ToBeInstalled to false clears it.
        /// </summary>
        public bool HasAgreedWithTerms
        {
            get
            {
                return _hasAgreedWithTerms;
            }
            set
            {
                if (_hasAgreedWithTerms == value)
                {
                    return;
                }

                _hasAgreedWithTerms = value;
                OnTermsConfirmationChanged();
            }
        }

        /// <summary>
        /// Stores the provider's result before returning it; the ErrorMessages notification goes
        /// through InvokeOnUIThread because the code after the await is not guaranteed to run on
        /// the UI thread.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync()
        {
            ValidationResult = await ApplicationInfoProvider.ValidateAsync();
            InvokeOnUIThread(() => OnPropertyChanged(() => ErrorMessages));

            return ValidationResult;
        }

        /// <summary>
        /// Replaces the stored result with one built from an empty error list, then refreshes
        /// ErrorMessages through the UI thread.
        /// </summary>
        public void ResetValidationResult()
        {
            ValidationResult = new ValidationResult(new string[0]);
            InvokeOnUIThread(() => OnPropertyChanged(() => ErrorMessages));
        }

        /// <summary>
        /// Marks the application for installation, shows the terms on the detail page, clears its
        /// earlier validation messages and navigates if the state allows.
        /// </summary>
        private void InstallApplicationExecute()
        {
            try
            {
                _notifyIsBusy(true);

                // The setter writes ToBeInstalled to the provider; once the provider reports that
                // state, IsInNavigatableState is true and the detail page opens.
                ToBeInstalled = true;
                _appDetailViewModel.Value.IsTermsAndConditionsVisible = true;
                _appDetailViewModel.Value.ValidationMessages.Clear();
                NavigateIfNecessary();
            }
            finally
            {
                _notifyIsBusy(false);
            }
        }

        /// <summary>
        /// Unlike install and update, this path hides the terms, pre-checks the detail item, and
        /// neither sets the busy flag nor clears earlier validation messages.
        /// </summary>
        private void RepairApplicationExecute()
        {
            ToBeModified = true;
            _appDetailViewModel.Value.IsTermsAndConditionsVisible = false;
            _appDetailViewModel.Value.IsChecked = true;

            NavigateIfNecessary();
        }

        /// <summary>
        /// The detail page is needed for ToBeModified and ToBeInstalled, and for ToBeUpgraded only
        /// when the manifest requires the installer UI; &amp;&amp; binds before ||, so that flag
        /// qualifies only the upgrade case. Example: ToBeUpgraded with AlwaysRequireInstallerUi
        /// false returns false.
        /// </summary>
        public bool IsInNavigatableState()
        {
            return InstallationState == ApplicationInstallationState.ToBeModified 
                   || InstallationState == ApplicationInstallationState.ToBeInstalled
                   || ApplicationDetailAlwaysRequired && InstallationState == ApplicationInstallationState.ToBeUpgraded;
        }

        /// <summary>
        /// A new ApplicationDetail view is created each time, but it always wraps the shared detail
        /// view model.
        /// </summary>
        private void NavigateIfNecessary()
        {
            if (!IsInNavigatableState())
            {
                return;
            }
            
            _navigationService.NavigateToExistingView(new ApplicationDetail(_appDetailViewModel.Value), NavigationAnimation.SwipeLeft);
        }

        /// <summary>
        /// Uninstalling only changes the planned state and never navigates.
        /// </summary>
        private void UninstallApplicationExecute()
        {
            ToBeUninstalled = true;
        }

        /// <summary>
        /// With the manifest flag set, the detail page is prepared with terms hidden, the item
        /// checked and messages cleared, and navigation follows under the busy flag; otherwise the
        /// application is only marked for upgrade.
        /// </summary>
        private void UpdateApplicationExecute()
        {
            if (ApplicationDetailAlwaysRequired)
            {
                try
                {
                    _notifyIsBusy(true);

                    ToBeUpdated = true;
                    _appDetailViewModel.Value.IsTermsAndConditionsVisible = false;
                    _appDetailViewModel.Value.IsChecked = true;
                    
                    _appDetailViewModel.Value.ValidationMessages.Clear();

                    NavigateIfNecessary();
                }
                finally
                {
                    _notifyIsBusy(false);
                }
            }
            else
            {
                ToBeUpdated = true;
            }
        }

        /// <summary>
        /// True maps to ToBeInstalled and false to NotInstalled; false also clears
        /// HasAgreedWithTerms, so choosing install again needs a new agreement.
        /// </summary>
        public bool ToBeInstalled
        {
            get { return InstallationState == ApplicationInstallationState.ToBeInstalled; }
            set
            {
                ApplicationInfoProvider.SetInstallationState(value 
                    ? ApplicationInstallationState.ToBeInstalled 
                    : ApplicationInstallationState.NotInstalled);
                if (!value)
                {
                    HasAgreedWithTerms = false;
                }
                OnInstallStateModified();

                OnPropertyChanged(() => ToBeInstalled);
                OnPropertyChanged(() => ToBeUninstalled);
                OnPropertyChanged(() => ToBeModified);
                OnPropertyChanged(() => ToBeUpdated);
                OnPropertyChanged(() => IsInstalled);
            }
        }

        /// <summary>
        /// False always maps to Installed, whatever the state was before.
        /// </summary>
        public bool ToBeUninstalled
        {
            get { return InstallationState == ApplicationInstallationState.ToBeRemoved; }
            set
            {
                ApplicationInfoProvider.SetInstallationState(value 
                    ? ApplicationInstallationState.ToBeRemoved 
                    : ApplicationInstallationState.Installed);
                OnInstallStateModified();
                
                OnPropertyChanged(() => ToBeInstalled);
                OnPropertyChanged(() => ToBeUninstalled);
                OnPropertyChanged(() => ToBeModified);
                OnPropertyChanged(() => ToBeUpdated);
                OnPropertyChanged(() => IsInstalled);
            }
        }

        /// <summary>
        /// False always maps to Installed, so clearing this flag also drops any other planned
        /// action.
        /// </summary>
        public bool ToBeModified
        {
            get { return InstallationState == ApplicationInstallationState.ToBeModified; }
            set
            {
                ApplicationInfoProvider.SetInstallationState(value 
                    ? ApplicationInstallationState.ToBeModified 
                    : ApplicationInstallationState.Installed);
                OnInstallStateModified();

                OnPropertyChanged(() => ToBeInstalled);
                OnPropertyChanged(() => ToBeUninstalled);
                OnPropertyChanged(() => ToBeModified);
                OnPropertyChanged(() => ToBeUpdated);
                OnPropertyChanged(() => IsInstalled);
            }
        }

        /// <summary>
        /// False maps to Installed; true maps to ToBeUpgraded, which IsInstalled still counts as
        /// installed.
        /// </summary>
        public bool ToBeUpdated
        {
            get { return InstallationState == ApplicationInstallationState.ToBeUpgraded; }
            set
            {
                ApplicationInfoProvider.SetInstallationState(value
                    ? ApplicationInstallationState.ToBeUpgraded 
                    : ApplicationInstallationState.Installed);
                OnInstallStateModified();

                OnPropertyChanged(() => ToBeInstalled);
                OnPropertyChanged(() => ToBeUninstalled);
                OnPropertyChanged(() => ToBeModified);
                OnPropertyChanged(() => ToBeUpdated);
                OnPropertyChanged(() => IsInstalled);
            }
        }
        
        /// <summary>
        /// The base state comes from the provider's IsInstalled, not from the current planned
        /// state; unlike ToBeInstalled = false, this leaves HasAgreedWithTerms unchanged.
        /// </summary>
        public void Reset()
        {
            ApplicationInfoProvider.SetInstallationState(ApplicationInfoProvider.IsInstalled
                ? ApplicationInstallationState.Installed
                : ApplicationInstallationState.NotInstalled);
            OnInstallStateModified();
            
            OnPropertyChanged(() => ToBeInstalled);
            OnPropertyChanged(() => ToBeUninstalled);
            OnPropertyChanged(() => ToBeModified);
            OnPropertyChanged(() => ToBeUpdated);
            OnPropertyChanged(() => IsInstalled);
        }

        /// <summary>
        /// True for Installed and ToBeUpgraded only; ToBeModified and ToBeRemoved give false.
        /// </summary>
        public bool IsInstalled =>
            InstallationState == ApplicationInstallationState.Installed ||
            InstallationState == ApplicationInstallationState.ToBeUpgraded;

        private void ShowLicenceTermsExecute()
        {
            
        }

        /// <summary>
        /// After the base handling, the selected language is passed to the provider so that text it
        /// supplies follows the UI language; an icon or terms element already loaded is not loaded
        /// again.
        /// </summary>
        protected override void OnCultureChange(object sender)
        {
            base.OnCultureChange(sender);
            ApplicationInfoProvider.SetCulture(new CultureInfo(CultureResources.SelectedLanguageCode));
        }

        protected virtual void OnCheckedChanged()
        {
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnInstallStateModified()
        {
            InstallStateModified?.Invoke(this, EventArgs.Empty);
        }
    }
}
