/*
 * A wizard page view model that collects database, service-account and web-server port settings
 * for an installation, checks them, and then moves on to the installation progress view. Each time
 * the page is shown, OnNavigate asks the installer to plan, rebuilds the list of SQL resources
 * from that plan, records the current port, validates, and takes a snapshot of the state. Going
 * back restores that snapshot. Most settings properties read and write straight through to either
 * the shared global configuration's installer settings or a SqlResources object that is rebuilt on
 * each plan. Going forward validates on the UI thread, tests connections to unmanaged databases,
 * saves state, and then either restarts elevated or navigates on.
 */
using AutoMapper;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Gui.Commands;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Localization;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.Views;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Planner;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    /// <summary>
    /// Exported for MEF composition; the importing constructor supplies the navigation service,
    /// global configuration, installer and port checker.
    /// </summary>
    [Export]
    internal class AdvancedSettingsViewModel : NavigatableViewModel, IAdvancedSettingsState, IServerSettings, ISqlResources
    {
        #region Private members
        private readonly GlobalConfiguration _globalConfiguration;
        private readonly IInstaller _installer;
        private readonly PortChecker _portChecker;
        private readonly RestartManager _restartManager;
        /// <summary>
        /// Null until Plan runs, and every ISqlResources property dereferences it, so those
        /// properties must not be read before OnNavigate has called Plan.
        /// </summary>
        private SqlResources _sqlResources;
        /// <summary>
        /// Built once per process and shared by all instances. It maps in both directions between
        /// the view model and AdvancedSettingsState by matching member names. Because a restore
        /// assigns through the property setters, side effects such as the IsDbManaged defaults also
        /// run during a restore.
        /// </summary>
        private static readonly Lazy<IMapper> MementoMapper = new Lazy<IMapper>(() => new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<AdvancedSettingsViewModel, AdvancedSettingsState>();
            cfg.CreateMap<AdvancedSettingsState, AdvancedSettingsViewModel>();
        }).CreateMapper());
        /// <summary>
        /// Holds the snapshot from the last SaveState; RestoreState sets it back to null after
        /// mapping.
        /// </summary>
        private AdvancedSettingsState _memento = null;
        private string _confirmPassword;
        /// <summary>
        /// Recomputed by CheckPasswordComplexity on every assignment to DbPassword.
        /// </summary>
        private bool _adminPasswordIsNotStrongEnough;
        /// <summary>
        /// Starts true so that no mismatch is shown before the password box first loses focus.
        /// </summary>
        private bool _passwordsMatch = true;
        /// <summary>
        /// Null or empty hides the result, through ShowTestConnectionResult.
        /// </summary>
        private string _testConnectionResult;
        private string _installationFolder;
        /// <summary>
        /// True only while GoForwardAsync is testing database connections.
        /// </summary>
        private bool _isTesting;
        /// <summary>
        /// The port configured on arrival at this page; only a port changed from it is checked
        /// for availability.
        /// </summary>
        private int _configuredServerPort;
        /// <summary>
        /// Characters rejected anywhere in the SQL instance name. They are matched one character at
        /// a time through Intersect, and the first character of the string is a space.
        /// </summary>
        private const string ForbiddenSpecialChars = " \\,:;'&@";
        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of every ValidateInternal run, whether or not errors were found.
        /// </summary>
        public event ChangedEventHandler ValidationChanged;
        public ICommand PasswordLostFocusCommand { get; set; }
        public ICommand TestCommand { get; set; }
        public RelayCommand<object> ChangeInstallationFolderCommand { get; set; }
        /// <summary>
        /// Set by TestDatabaseConnection for each resource in turn, so it keeps the result of the
        /// last resource tested, which is the first one that was not OK.
        /// </summary>
        public DatabaseServerConnectivity ExistingServerConnectivity { get; set; }
        #endregion

        #region Constructors
        [ImportingConstructor]
        public AdvancedSettingsViewModel(INavigationService navigationService, GlobalConfiguration globalConfiguration, IInstaller installer, PortChecker portChecker)
            : base(navigationService, globalConfiguration)
        {
            _globalConfiguration = globalConfiguration;
            _installer = installer;
            _portChecker = portChecker;
            // The restart manager is taken from the installer once, here, and is later used for
            // the elevation icon and for the elevated restart.
            _restartManager = installer.RestartManager;

            DbResources = new ObservableCollection<ResourceViewModel>();
            // Clear and Add in Plan fire CollectionChanged, so the UI re-reads
            // IsDatabaseConfigNeeded each time the resource list is rebuilt.
            DbResources.CollectionChanged += (sender, args) => { this.OnPropertyChanged(() => IsDatabaseConfigNeeded); };

            // Both commands ignore their parameter.
            PasswordLostFocusCommand = new RelayCommand<object>(_ => PasswordLostFocusCommandExecute());
            ChangeInstallationFolderCommand = new RelayCommand<object>(_ => ChangeInstallationFolderExecute());
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Runs installer planning and rebuilds DbResources from its result. It is called on every
        /// arrival at the page, so the list always follows the current plan.
        /// </summary>
        private void Plan()
        {
            _installer.Plan();

            // Cleared first so that repeated navigation does not add the same resources twice.
            DbResources.Clear();

            // SQL resources that the plan will actually install; only these are editable.
            var elevatedResources = _installer.InstallationPlanner.ResourcePlannerResult.ToInstall.Where(r => r.ResourceType == PackageResourceTypes.SQL).ToList();
            // Every requested SQL resource, shown whether or not it will be installed.
            var resources = _installer.InstallationPlanner.ResourcePlannerResult.GetRequested().Where(r => r.ResourceType == PackageResourceTypes.SQL).ToList();

            // Replaces the previous SqlResources, so the ISqlResources properties of this view
            // model read from the new object from here on.
            _sqlResources = new SqlResources(resources);

            foreach (var resource in resources)
            {
                // All resource view models share one SqlResources. For example, if A and B are
                // requested but only B is in ToInstall, A is read-only and B is editable.
                // Membership is tested with ==.
                var rvm = new SqlResourceViewModel(resource, _sqlResources)
                {
                    IsReadOnly = !elevatedResources.Any(x => x == resource)
                };

                DbResources.Add(rvm);
            }
        }
        #endregion

        #region IAdvancedSettingsState Members

        /// <summary>
        /// Takes a snapshot of every mapped property; it is called after validation on arrival and
        /// before leaving forward.
        /// </summary>
        public void SaveState()
        {
            _memento = MementoMapper.Value.Map<AdvancedSettingsViewModel, AdvancedSettingsState>(this);
        }

        /// <summary>
        /// Maps the snapshot back on the UI thread, then discards it; GoBackAsync uses this to undo
        /// edits made on the page.
        /// </summary>
        public void RestoreState()
        {
            InvokeOnUIThread(() => MementoMapper.Value.Map(_memento, this));
            _memento = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Has no setter, so OnNavigate raises its change notification after planning.
        /// </summary>
        public bool IsEnabled
        {
            get { return _installer.InstallationPlanner.IsFirstInstallation; }
        }

        public bool IsEnabledForUnManagedDb
        {
            get { return (IsEnabled && !IsDbManaged); }
        }

        /// <summary>
        /// True when the plan contains at least one SQL resource.
        /// </summary>
        public bool IsDatabaseConfigNeeded
        {
            get { return DbResources.Any(); }
        }

      

        #region IServerSettings members
        /// <summary>
        /// Reads and writes the port of the ServerUrl held in the shared installer settings, so a
        /// change here changes the global configuration directly.
        /// </summary>
        public int ServerPort
        {
            get { return _globalConfiguration.InstallerSettings.ServerUrl.Port; }
            set
            {
                _globalConfiguration.InstallerSettings.ServerUrl.Port = value;
                this.OnPropertyChanged(() => ServerPort);
            }
        }

        /// <summary>
        /// True maps to the Local account type and false to Service; any other stored type reads as
        /// false.
        /// </summary>
        public bool UseLocalAccount
        {
            get { return _globalConfiguration.InstallerSettings.ServiceAccountType == Deployment.Metadata.Repositories.ServiceAccountType.Local; }
            set
            {
                _globalConfiguration.InstallerSettings.ServiceAccountType = value ? Deployment.Metadata.Repositories.ServiceAccountType.Local
                                                                                  : Deployment.Metadata.Repositories.ServiceAccountType.Service;
                this.OnPropertyChanged(() => UseLocalAccount);
            }
        }

        public string Password
        {
            get { return _globalConfiguration.InstallerSettings.Password; }
            set
            {
                _globalConfiguration.InstallerSettings.Password = value;
                this.OnPropertyChanged(() => Password);
            }
        }

        public string Username
        {
            get { return _globalConfiguration.InstallerSettings.UserName; }
            set
            {
                _globalConfiguration.InstallerSettings.UserName = value;
                this.OnPropertyChanged(() => Username);
            }
        }
        #endregion

        #region ISqlResources Members

        /// <summary>
        /// Switching to managed fills in a local server, a fixed instance name and integrated
        /// authentication. Switching away clears the server and instance names, so validation then
        /// reports them missing until the user enters them.
        /// </summary>
        public bool IsDbManaged
        {
            get { return _sqlResources.IsDbManaged; }
            set
            {
                _sqlResources.IsDbManaged = value;
                if (IsDbManaged)
                {
                    DbServerName = "localhost";
                    DbInstanceName = "bramenia";
                    IsIntegratedAuth = true;
                }
                else
                {
                    DbServerName = null;
                    DbInstanceName = null;
                }
                this.OnPropertyChanged(() => IsDbManaged);
                this.OnPropertyChanged(() => IsEnabledForUnManagedDb);
                this.OnPropertyChanged(() => IsDatabaseConfigNeeded);
            }
        }

        /// <summary>
        /// Turning integrated authentication on clears the SQL login. The DbPassword assignment
        /// also reruns the strength check.
        /// </summary>
        public bool IsIntegratedAuth
        {
            get { return _sqlResources.IsIntegratedAuth; }
            set
            {
                _sqlResources.IsIntegratedAuth = value;
                if (IsIntegratedAuth)
                {
                    DbUsername = null;
                    DbPassword = null;
                }
                this.OnPropertyChanged(() => IsIntegratedAuth);
            }
        }

        public string DbUsername
        {
            get { return _sqlResources.DbUsername; }
            set
            {
                _sqlResources.DbUsername = value;
                this.OnPropertyChanged(() => DbUsername);
            }
        }

        /// <summary>
        /// Every assignment reruns the strength check. The match with ConfirmPassword is only
        /// re-evaluated when the password box loses focus.
        /// </summary>
        public string DbPassword
        {
            get { return _sqlResources.DbPassword; }
            set
            {
                _sqlResources.DbPassword = value;
                CheckPasswordComplexity(value);
                this.OnPropertyChanged(() => DbPassword);
            }
        }

        /// <summary>
        /// Does not update PasswordsMatch; only PasswordLostFocusCommand does that.
        /// </summary>
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                this.OnPropertyChanged(() => ConfirmPassword);
            }
        }

        public string DbServerName
        {
            get { return _sqlResources.DbServerName; }
            set
            {
                _sqlResources.DbServerName = value;
                this.OnPropertyChanged(() => DbServerName);
            }
        }

        public string DbInstanceName
        {
            get { return _sqlResources.DbInstanceName; }
            set
            {
                _sqlResources.DbInstanceName = value;
                this.OnPropertyChanged(() => DbInstanceName);
            }
        }

        public ObservableCollection<ResourceViewModel> DbResources { get; }
        #endregion

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool AdminPasswordIsNotStrongEnough
        {
            get
            {
                return _adminPasswordIsNotStrongEnough;
            }
            set
            {
                if (_adminPasswordIsNotStrongEnough != value)
                {
                    _adminPasswordIsNotStrongEnough = value;
                    this.OnPropertyChanged(() => AdminPasswordIsNotStrongEnough);
                }
            }
        }

        /// <summary>
        /// Holds the result of the last focus-loss comparison, not a live comparison of the current
        /// values.
        /// </summary>
        public bool PasswordsMatch
        {
            get
            {
                return _passwordsMatch;
            }
            set
            {
                if (_passwordsMatch != value)
                {
                    _passwordsMatch = value;
                    this.OnPropertyChanged(() => PasswordsMatch);
                }
            }
        }

        /// <summary>
        /// Built fresh on every read: the blank-password entry comes first, followed by the terms
        /// from AccessibilityHelper.BannedPasswordTerms.
        /// </summary>
        public List<string> StrongPasswordFirstCriteriaList
        {
            get
            {
                var bannedTermsList = new List<string>
                {
                    LocalizedStrings.DatabaseConfig_StrongPassword1_BlankPassword
                };
                bannedTermsList.AddRange(AccessibilityHelper.BannedPasswordTerms);
                return bannedTermsList;
            }
        }

        /// <summary>
        /// Fixed per instance, unlike the first list, which is rebuilt on every read.
        /// </summary>
        public List<string> StrongPasswordSecondCriteriaList { get; } = new List<string>()
        {
            LocalizedStrings.DatabaseConfig_StrongPassword2_Username,
            LocalizedStrings.DatabaseConfig_StrongPassword2_Computer
        };

        public List<string> StrongPasswordThirdCriteriaList { get; } = new List<string>()
        {
            LocalizedStrings.DatabaseConfig_StrongPassword3_Uppercase,
            LocalizedStrings.DatabaseConfig_StrongPassword3_Lowercase,
            LocalizedStrings.DatabaseConfig_StrongPassword3_Numbers,
            LocalizedStrings.DatabaseConfig_StrongPassword3_SpecialChars
        };

        /// <summary>
        /// Also notifies ShowTestConnectionResult, because that property is derived from this
        /// value.
        /// </summary>
        public string TestConnectionResult
        {
            get { return _testConnectionResult; }
            set
            {
                if (_testConnectionResult != value)
                {
                    _testConnectionResult = value;
                    this.OnPropertyChanged(() => TestConnectionResult);
                    this.OnPropertyChanged(() => ShowTestConnectionResult);
                }
            }
        }

        public bool ShowTestConnectionResult
        {
            get { return !String.IsNullOrEmpty(TestConnectionResult); }
        }

        /// <summary>
        /// Set from the folder dialog; it notifies only when the path changes.
        /// </summary>
        public String InstallationFolder 
        {
            get { return _installationFolder; }
            set
            {
                if (_installationFolder == value) return;
                if (_installationFolder != value)
                {
                    _installationFolder = value;
                    this.OnPropertyChanged(() => InstallationFolder);
                }
            }
        }
        #endregion

        #region Event handlers   
        private void CheckPasswordComplexity(string password)
        {
            AdminPasswordIsNotStrongEnough = !AccessibilityHelper.PasswordIsStrongEnough(password);
        }

        private void PasswordLostFocusCommandExecute()
        {
            // Uses ordinal string equality, so two nulls count as matching.
            PasswordsMatch = (DbPassword == ConfirmPassword);
        }

        /// <summary>
        /// The page has errors if the base reports any or if any resource view model does.
        /// </summary>
        public override bool HasErrors
        {
            get
            {
                return base.HasErrors || DbResources.Any(r => r.HasErrors);
            }
        }

        /// <summary>
        /// Collects localized messages for the database, the service account and the port. Some
        /// checks contact the network: credential validation against the machine or domain and the
        /// port probe. These run while Validate holds the UI thread.
        /// </summary>
        private List<string> ValidateInternal()
        {
            var errors = new List<string>();

            #region Database

            if (string.IsNullOrEmpty(DbServerName))
                errors.Add(LocalizedStrings.SQLServerNameMissing);

            // The instance-name check adds at most one message.
            errors.AddRange(ValidateSqlInstanceName());

            // Each resource's own errors are appended; repeats are removed by Distinct at the end.
            DbResources.ForEach(resource => errors.AddRange(resource.Validate()));

            // The SQL login is checked only when integrated authentication is off.
            if (!IsIntegratedAuth)
            {
                if (string.IsNullOrEmpty(DbUsername))
                    errors.Add(LocalizedStrings.UsernameMissing);

                // A managed database gets a newly created password, so it needs strength and
                // confirmation checks; an unmanaged one only needs a password to be present.
                if (IsDbManaged)
                {
                    if (string.IsNullOrEmpty(DbPassword))
                    {
                        errors.Add(LocalizedStrings.CreatePasswordMissing);
                    }
                    else if (AdminPasswordIsNotStrongEnough)
                    {
                        errors.Add(LocalizedStrings.DatabaseConfigPasswordNotStrongEnough);
                    }

                    if (string.IsNullOrEmpty(ConfirmPassword))
                    {
                        errors.Add(LocalizedStrings.ConfirmPasswordMissing);
                    }
                    else if (PasswordsMatch == false)
                    {
                        // Relies on the comparison made at the last focus loss, so editing either
                        // box without leaving it is not reflected here.
                        errors.Add(LocalizedStrings.DatabaseConfigPasswordDoesNotMatch);
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(DbPassword))
                        errors.Add(LocalizedStrings.PasswordMissing);
                }
            }

            #endregion

            // Service-account checks apply only when a non-local account is chosen.
            if (!UseLocalAccount)
            {
                // Empty credentials are an error only on a first installation. On later runs,
                // credentials are still verified whenever both are filled in.
                if (_installer.InstallationPlanner.IsFirstInstallation)
                {
                    if (String.IsNullOrEmpty(Username))
                        errors.Add(LocalizedStrings.ServiceFillUsername);

                    if (String.IsNullOrEmpty(Password))
                        errors.Add(LocalizedStrings.ServiceFillPassword);
                }

                if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
                {
                    if (ValidateUsernameFormat())
                    {
                        // Split always yields at least one element, so this is the machine or
                        // domain part before the first backslash.
                        var firstPartOfUsername = Username.Split('\\').FirstOrDefault() ?? String.Empty;

                        // "." or this host's name means a local account and is validated against
                        // the machine. For example, "CORP\svc" on host "WS01" is checked against
                        // the domain.
                        if (firstPartOfUsername == "." ||
                            string.Equals(firstPartOfUsername, Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!ValidateUserCredentials(ContextType.Machine))
                            {
                                errors.Add(LocalizedStrings.ServiceInvalidCredentials);
                            }
                        }
                        else
                        {
                            if (!ValidateUserCredentials(ContextType.Domain))
                            {
                                errors.Add(LocalizedStrings.ServiceInvalidCredentials);
                            }
                        }
                        
                    }
                    else
                    {
                        errors.Add(LocalizedStrings.ServiceUsernameNotInCorrectFormat);
                    }
                }
            }

            #region Web Server
            // The port must be in 49152–65535, so 8080 is rejected. A port in that range is probed
            // for availability only if it differs from the port recorded on arrival, so the
            // already configured port is never reported as occupied.
            if (ServerPort < 49152 || ServerPort > 65535 )
            {
                errors.Add(LocalizedStrings.ServiceInvalidPort);
            }
            else if (_configuredServerPort != this.ServerPort && !_portChecker.IsPortAvailable(this.ServerPort, _globalConfiguration.InstallerSettings.ServerUrl.ToString(), tryToListen: true))
            {
                errors.Add(LocalizedStrings.ServiceAllreadyOccupiedPort);
            }
            #endregion

            // Listeners are notified before the list is returned, whatever the outcome.
            OnValidationChanged();

            // Distinct removes repeated messages, for example identical messages from several
            // resources.
            return errors.Distinct().ToList();
        }

        /// <summary>
        /// Opens a modal folder dialog; cancelling leaves InstallationFolder unchanged.
        /// </summary>
        private void ChangeInstallationFolderExecute()
        {
            var browser = new FolderBrowserDialog();

            var result = browser.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.InstallationFolder = browser.SelectedPath;
            }
        }

        public bool IsTesting
        {
            get { return _isTesting; }
            set
            {
                if (value != _isTesting)
                {
                    _isTesting = value;
                    this.OnPropertyChanged(() => IsTesting);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Runs validation on the UI thread and replaces ValidationMessages with the result. The
        /// return value is read after InvokeOnUIThread returns, so it reflects this run only if the
        /// action has completed by then.
        /// </summary>
        private bool Validate()
        {
            var valid = false;

            InvokeOnUIThread(() =>
            {
                var errors = ValidateInternal();
                ValidationMessages = new ObservableCollection<string>(errors);

                valid = !errors.Any();
            });

            return valid;
        }

        /// <summary>
        /// All the work is synchronous and a completed task is always returned; nothing happens
        /// when validation fails.
        /// </summary>
        protected override Task GoForwardAsync(object target, CancellationToken cancellationToken)
        {
            if (Validate())
            {
                var testIsOk = true;
                try
                {
                    // IsTesting is set and the navigation refreshed before the test, so the UI can
                    // show the test in progress. The finally block resets both even if the test
                    // throws.
                    IsTesting = true;
                    RefreshNavigation();
                    testIsOk = TestDatabaseConnection();
                }
                finally
                {
                    IsTesting = false;
                    RefreshNavigation();
                }

                if (testIsOk)
                {
                    // The snapshot is taken before a possible elevated restart, so it holds the
                    // values that passed the test.
                    SaveState();
                    
                    // When the restart manager restarts the application elevated, this instance
                    // does not navigate.
                    if (_restartManager.RestartElevatedIfNeeded(_installer.ApplicationSource))
                    {
                        return Task.CompletedTask;
                    }
                    
                    NavigationService.NavigateToView<InstallationProgress>(NavigationAnimation.SwipeLeft);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Always allowed; the real checks happen inside GoForwardAsync.
        /// </summary>
        protected override Task<bool> CanGoForwardAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Restores the snapshot from the last SaveState, discarding edits made since, and returns
        /// to ApplicationSelection.
        /// </summary>
        protected override Task GoBackAsync(object target, CancellationToken cancellationToken)
        {
            RestoreState();
            NavigationService.NavigateToView<ApplicationSelection>(NavigationAnimation.SwipeRight);
            return Task.CompletedTask;
        }

        protected override Task<bool> CanGoBackAsync(object target, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        #endregion

        #region NavigatableViewModel

        public override string ForwardCommandText => LocalizedStrings.Proceed;
        /// <summary>
        /// The back button is labelled as cancel because going back discards the page's edits.
        /// </summary>
        public override string BackCommandText => LocalizedStrings.Cancel;
        #endregion

        #region Helpers

        /// <summary>
        /// Checks only for a backslash: "svc" fails, while "a\b\c" passes.
        /// </summary>
        private bool ValidateUsernameFormat()
        {
            return Username?.Contains(@"\") ?? false;
        }

        /// <summary>
        /// A new PrincipalContext is created and disposed on each call. Machine checks local
        /// accounts and Domain checks the current domain.
        /// </summary>
        private bool ValidateUserCredentials(ContextType contextType)
        {
            using (var context = new PrincipalContext(contextType))
            {
                return context.ValidateCredentials(Username, Password);
            }
        }

        /// <summary>
        /// Rules are checked in order and only the first failing one is reported. For example,
        /// whitespace only reads as missing, 17 characters is too long, "_abc" breaks the
        /// underscore rule, and "1abc" breaks the first-letter rule. Reserved keywords are checked
        /// on the upper-cased name.
        /// </summary>
        private List<string> ValidateSqlInstanceName()
        {
            var errors = new List<string>();

            if (String.IsNullOrWhiteSpace(DbInstanceName))
            {
                errors.Add(LocalizedStrings.SQLServerInstanceNameMissing);
            }
            else if (DbInstanceName.Length > 16)
            {
                errors.Add(LocalizedStrings.SQLInstanceNameTooLong);
            }
            else if (DbInstanceName.StartsWith("_") || DbInstanceName.EndsWith("_"))
            {
                errors.Add(LocalizedStrings.InstanceNameUnderscore);
            }
            else if (!char.IsLetter(DbInstanceName.First()))
            {
                errors.Add(LocalizedStrings.FirstCharInstanceNameMustBeLetter);
            }
            else if (DbInstanceName.Intersect(ForbiddenSpecialChars).Any())
            {
                errors.Add(LocalizedStrings.SpecialCharNotAllowed);
            }
            else if (!ValidationHelper.ValidateSqlReservedKeywords(DbInstanceName.ToUpper()))
            {
                errors.Add(LocalizedStrings.InstanceNameDefaultKeywords);
            }

            return errors;
        }

        /// <summary>
        /// Clears any previous result before testing. Managed databases return true without any
        /// connection attempt.
        /// </summary>
        public bool TestDatabaseConnection()
        {
            TestConnectionResult = String.Empty;

            //We only test connection to unmanaged databases
            //because we need any working username/password
            if (IsDbManaged)
            {
                return true;
            }

            // Stops at the first resource that is not OK. A non-OK value without a case below
            // returns false and leaves the message empty.
            foreach (var resource in DbResources)
            {
                ExistingServerConnectivity = AccessibilityHelper.DatabaseServerIsAccessible(resource.ConnectionString);

                if (ExistingServerConnectivity != DatabaseServerConnectivity.OK)
                {
                    switch (ExistingServerConnectivity)
                    {
                        case DatabaseServerConnectivity.LoginFailed:
                            TestConnectionResult = LocalizedStrings.DatabaseConfigLoginFailed;
                            break;
                        case DatabaseServerConnectivity.IncorrectDatabaseName:
                            // The message names the alias of the resource whose database name was
                            // rejected.
                            TestConnectionResult = string.Format(LocalizedStrings.DatabaseConfigIncorrectDatabaseName, resource.Alias);
                            break;
                        case DatabaseServerConnectivity.Inaccessible:
                            TestConnectionResult = LocalizedStrings.DatabaseConfigServerIsNotAccessible;
                            break;
                    }
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region IValidationChangedCallback Members

        /// <summary>
        /// Called by ValidateInternal on every run.
        /// </summary>
        protected virtual void OnValidationChanged()
        {
            ValidationChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region OnNavigate
        /// <summary>
        /// Order matters. Plan creates the SqlResources that the database properties read. The port
        /// is recorded before Validate so that an unchanged port is not probed. SaveState comes
        /// after Validate, so a later back navigation returns to the values present on arrival.
        /// </summary>
        public override void OnNavigate()
        {
            base.OnNavigate();

            Plan();
            this.OnPropertyChanged(() => IsEnabled);

            _configuredServerPort = ServerPort;
            Validate();
            SaveState();

            // Shows the elevation icon when the restart manager reports that elevation is
            // required.
            ShowElevationIcon = _restartManager.IsElevationRequired;

            RefreshNavigation();
        }
        #endregion

        /// <summary>
        /// Signature used by ValidationChanged, which is raised with empty event arguments.
        /// </summary>
        public delegate void ChangedEventHandler(object sender, EventArgs e);
    }
}
