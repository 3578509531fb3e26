/*
 * Drives the bootstrapper's window by reacting to Burn engine events and exposing the flags, texts
 * and commands that the WPF view binds to. The constructor attaches detect, plan and apply
 * handlers and then starts detection. OnDetectPackageComplete then decides whether install or
 * uninstall becomes available, or whether the manager is launched at once. An install, upgrade or
 * uninstall command disables the controls and calls Plan, and OnPlanComplete calls Apply on
 * success. OnApplyComplete records the outcome, may launch the manager and quit, and switches the
 * window to its result view. Most enabled flags are computed from several stored fields, and the
 * result text is rebuilt from current state, never taken from the assigned value.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Eldatix.CD.Installer.Bootstrapper.Helpers;
using Eldatix.CD.Installer.Bootstrapper.Localization;
using Eldatix.CD.Installer.Bootstrapper.Models;
using Eldatix.CD.Logging.Export;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Eldatix.CD.Installer.Bootstrapper.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private List<string> disclaimerFileList = null;
        /// <summary>
        /// This is read from the constructor's dictionary. When false, install and upgrade stay
        /// disabled and the result view is forced.
        /// </summary>
        public bool UpgradeSupported;
        public string BrandName;
        public string BrandAppFamilyName;

        private bool installEnabled = false;
        private bool disclaimerEnabled = true;
        private bool canProceed = false;
        private bool upgradeEnabled = false;
        private bool closeEnabled = false;
        private bool displayResult = false;
        private bool isPathValid = false;
        /// <summary>
        /// Starts true, and nothing in this class sets it false. When false, it blocks install and
        /// upgrade, forces the result view and selects the different-brand message.
        /// </summary>
        public bool IsBrandMatching = true;
        private bool uninstallEnabled = false;
        private bool isThinking;
        private string installationResultDisplay = LocalizedStrings.InstallationSummary_Unknown;
        private string installationFolder;

        private bool _userAgreementAccepted = false;
        private bool _managerStarted = false;
        private bool _detectionComplete = false;

        private RelayCommand installCommand;
        private RelayCommand uninstallCommand;
        private RelayCommand upgradeCommand;
        private RelayCommand exitCommand;
        private RelayCommand browseCommand;
        private string disclaimerFile;

        public RelayCommand CollectLogsCommand { get; set; }
        public LanguageViewModel LanguageData { get; set; }

        /// <summary>
        /// Both dictionary keys must be present; otherwise the indexer throws KeyNotFoundException
        /// before any engine handler is attached.
        /// </summary>
        public MainViewModel(BootstrapperApplication bootstrapper, Dictionary<string, bool> upgradeSupportInfo)
        {
            this.UpgradeSupported = upgradeSupportInfo["UpgradeSupported"];
            this.UpgradeEnabled = upgradeSupportInfo["UpgradeEnabled"];
            this.CollectLogsCommand = new RelayCommand(this.CollectLogsCommandExecute);

            this.IsThinking = false;
            this.CloseEnabled = true;
            this.InstallationResult = ActionResult.NotExecuted;

            // The handlers are attached before Detect is called below, so detection results reach
            // OnDetectPackageComplete and OnDetectComplete.
            this.Bootstrapper = bootstrapper;
            this.Bootstrapper.ApplyComplete += this.OnApplyComplete;
            this.Bootstrapper.DetectPackageComplete += this.OnDetectPackageComplete;
            this.Bootstrapper.PlanComplete += this.OnPlanComplete;
            this.Bootstrapper.DetectComplete += this.OnDetectComplete;

            this.LanguageData = new LanguageViewModel(this);

            // The string passed is ignored, because the InstallationResultDisplay setter rebuilds
            // the text from current state; this simply re-localizes it after a culture change.
            CultureResources.OnCultureChange += delegate (object sender)
            {
                this.InstallationResultDisplay = "Update result text";
            };

            this.Bootstrapper.Engine.Detect();
            // The list must be built before InitializeDisclaimer runs, because that method looks
            // up candidate paths in it.
            InitializeDisclaimerList();
            InitializeDisclaimer();
        }

        public ActionResult InstallationResult { get; set; }

        public bool InstallEnabled
        {
            // A pending upgrade suppresses install. A folder that FileHelper rejects also keeps
            // install off, even after detection has enabled it.
            get { return installEnabled && !UpgradeEnabled && UpgradeSupported && IsBrandMatching && IsPathValid; }
            set
            {
                this.installEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public bool CanProceed
        {
            get
            {
                // This depends on the user agreement only when install or upgrade is possible, the
                // version is supported, the brand matches and the folder is valid; otherwise it is
                // false. For example, an enabled upgrade with the agreement accepted but
                // IsPathValid false gives false.
                return ((this.InstallEnabled || this.UpgradeEnabled) && this.UpgradeSupported && this.IsBrandMatching && this.IsPathValid)? this.UserAgreementAccepted : false;
            }
            set
            {
                this.canProceed = value;
                this.RaisePropertyChanged();
            }
        }

        public bool UpgradeEnabled
        {
            // Upgrade also turns off while uninstall is enabled or once the manager package is
            // marked obsolete.
            get { return upgradeEnabled && UpgradeSupported && IsBrandMatching && !this.UninstallEnabled && !this.IsManagerObsolete; }
            set
            {
                this.upgradeEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public bool DisclaimerEnabled
        {
            // The disclaimer is shown only while an install or an upgrade is available.
            get { return disclaimerEnabled && (this.InstallEnabled || this.UpgradeEnabled); }
            set
            {
                this.disclaimerEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public bool CloseEnabled
        {
            get { return closeEnabled; }
            set
            {
                this.closeEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public bool DisplayResult
        {
            // An unsupported version or a brand mismatch forces the result view, whatever the
            // stored flag says.
            get { return displayResult || !UpgradeSupported || !IsBrandMatching; }
            set
            {
                this.displayResult = value;
                this.RaisePropertyChanged();
            }
        }

        public bool IsPathValid
        {
            get
            {
                return isPathValid;
            }
            set
            {
                this.isPathValid = value;
                RaisePropertyChanged();
            }
        }

        public bool UninstallEnabled
        {
            get { return uninstallEnabled; }
            set
            {
                this.uninstallEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        public bool IsThinking
        {
            get
            {
                return this.isThinking;
            }
            set
            {
                this.isThinking = value;
                this.RaisePropertyChanged();
            }
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public string ApplicationTitle
        {
            get
            {
                return LocalizedStrings.Title;
            }
        }

        public string StepTitle
        {
            get
            {
                return string.Format(LocalizedStrings.ManagerConfig_Header, this.BrandAppFamilyName);
            }
        }

        public string ProgressText
        {
            get
            {
                // Install is checked first, then upgrade, then uninstall. If none is enabled, the
                // text is empty.
                if (this.InstallEnabled)
                {
                    return LocalizedStrings.ProgressInstall;
                }
                if (this.UpgradeEnabled)
                {
                    return LocalizedStrings.ProgressUpgrade;
                }
                if (this.UninstallEnabled)
                {
                    return LocalizedStrings.ProgressUninstall;
                }

                return "";
            }
        }

        public bool IsManagerObsolete { get; set; }

        public string InstallerVersion
        {
            get
            {
                // Reads the Burn built-in variable WixBundleVersion, which is the bundle's own
                // version.
                return this.Bootstrapper.Engine.StringVariables["WixBundleVersion"];
            }
        }

        public string InstallationResultDisplay
        {
            get
            {
                return this.installationResultDisplay;
            }
            set
            {
                // Whatever is assigned is discarded. The text comes from InstallationResult and,
                // for Failure, from whether the launch action is Uninstall.
                switch (this.InstallationResult)
                {
                    case ActionResult.Success:
                        this.installationResultDisplay = LocalizedStrings.InstallationSummary_Success;
                        break;
                    case ActionResult.Failure:
                        if (this.Bootstrapper.Command.Action == LaunchAction.Uninstall)
                        {
                            this.installationResultDisplay = LocalizedStrings.InstallationSummary_UninstallFailure;
                        }
                        else
                        {
                            this.installationResultDisplay = LocalizedStrings.InstallationSummary_Failure;
                        }
                        break;
                    case ActionResult.UserExit:
                        this.installationResultDisplay = LocalizedStrings.InstallationSummary_UserExit;
                        break;
                    // NotExecuted messages are ranked: a brand mismatch comes first, then an
                    // obsolete manager, then an unsupported version. For an unsupported version,
                    // the engine variable UnsupportedVersionInstalled is passed as the argument to
                    // string.Format.
                    case ActionResult.NotExecuted:
                        if (!this.IsBrandMatching)
                        {
                            this.installationResultDisplay = LocalizedStrings.InstallationSummary_DifferentBrand;
                        }
                        else if (IsManagerObsolete)
                        {
                            this.installationResultDisplay = LocalizedStrings.Welcome_NewerAppVersionIsInstalled;
                        }
                        else if (!UpgradeSupported)
                        {
                            this.installationResultDisplay = string.Format(LocalizedStrings.ArgumentValidation_Error_VersionNotSupportedOnUpgrade, this.Bootstrapper.Engine.StringVariables["UnsupportedVersionInstalled"]);
                        }
                        else
                        {
                            this.installationResultDisplay = LocalizedStrings.InstallationSummary_Unknown;
                        }
                        break;
                    default:
                        this.installationResultDisplay = LocalizedStrings.InstallationSummary_Unknown;
                        break;
                }
                this.RaisePropertyChanged("InstallationResultDisplay");
                // CollectLogsVisibility depends on InstallationResult, so it is refreshed
                // alongside the text.
                this.RaisePropertyChanged("CollectLogsVisibility");
            }
        }

        public string InstallationFolder
        {
            get
            {
                return this.installationFolder;
            }
            set
            {
                // Validity is computed before the value is stored. The engine variable
                // InstallFolder, which ExecutionConfirmed and InstallExecute read, is updated as
                // well. CanProceed is raised because it reads IsPathValid.
                this.IsPathValid = FileHelper.IsPathValid(value);
                this.installationFolder = value;
                this.Bootstrapper.Engine.StringVariables["InstallFolder"] = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("CanProceed");
            }
        }

        public Visibility CollectLogsVisibility
        {
            get
            {
                // Log collection is offered only after a failed run.
                if (this.InstallationResult == ActionResult.Failure)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public bool UserAgreementAccepted
        {
            get
            {
                return this._userAgreementAccepted;
            }
            set
            {
                this._userAgreementAccepted = value;
                this.RaisePropertyChanged(() => this.UserAgreementAccepted);
                // CanProceed is computed from this flag, so its change must be raised too.
                this.RaisePropertyChanged("CanProceed");
            }
        }

        public bool ManagerStarted
        {
            get
            {
                return this._managerStarted;
            }
            set
            {
                this._managerStarted = value;
                this.RaisePropertyChanged(() => this.ManagerStarted);
            }
        }

        public bool DetectionComplete
        {
            get
            {
                return this._detectionComplete;
            }
            set
            {
                this._detectionComplete = value;
                this.RaisePropertyChanged(() => this.DetectionComplete);
            }
        }

        /// <summary>
        /// The user is asked only when the chosen folder already exists: Yes returns true and No
        /// returns false. A folder that does not exist yet proceeds without a prompt.
        /// </summary>
        private bool ExecutionConfirmed()
        {
            if (Directory.Exists(this.Bootstrapper.Engine.StringVariables["InstallFolder"]))
            {
                var result = MessageBox.Show(LocalizedStrings.PathConfirmation_PromptText, LocalizedStrings.PathConfirmation_Title, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void InstallExecute()
        {
            if (ExecutionConfirmed())
            {
                // TrimEnd removes every trailing backslash, so C:\Apps\X\ is stored as C:\Apps\X
                // before planning.
                this.Bootstrapper.Engine.StringVariables["InstallFolder"] = this.Bootstrapper.Engine.StringVariables["InstallFolder"].TrimEnd(Convert.ToChar("\\"));
                IsThinking = true;
                this.InstallEnabled = false;
                this.CloseEnabled = false;
                this.DisclaimerEnabled = false;
                // Planning reports back through OnPlanComplete, which applies the plan on success.
                // The busy flag stays on and Close stays off until that handler or OnApplyComplete
                // resets them.
                this.Bootstrapper.Engine.Plan(LaunchAction.Install);
            }
        }

        /// <summary>
        /// Upgrade is also planned as an Install action, but without the folder prompt or the
        /// trimming that InstallExecute performs.
        /// </summary>
        public void UpgradeExecute()
        {
            IsThinking = true;
            this.UpgradeEnabled = false;
            this.CloseEnabled = false;
            this.DisclaimerEnabled = false;
            this.Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        public void UninstallExecute()
        {
            IsThinking = true;
            this.UninstallEnabled = false;
            this.CloseEnabled = false;
            this.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
        }

        private void ExitExecute()
        {
            // Exit only stops the dispatcher held by the Bootstrapper class; it does not call
            // Engine.Quit.
            Eldatix.CD.Installer.Bootstrapper.Bootstrapper.BootstrapperDispatcher.InvokeShutdown();
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            CultureResources.UpdateCulture();
            // A user cancellation recorded earlier is kept. Otherwise a non-negative status, read
            // as an HRESULT, means success.
            if (this.InstallationResult != ActionResult.UserExit)
            {
                this.InstallationResult = e.Status >= 0 ? ActionResult.Success : ActionResult.Failure;
            }
            if (InstallationResult == ActionResult.Success)
            {
                if (this.Bootstrapper.Command.Display == Display.Full)
                {
                    // The manager is launched only after a successful non-uninstall run with full
                    // UI, with the installer directory passed to it. The code then waits two
                    // seconds and quits with the result's integer value. Other display modes and
                    // uninstalls only get the result view.
                    if (this.Bootstrapper.Command.Action != LaunchAction.Uninstall)
                    {
                        LaunchManager(true);
                        Thread.Sleep(2000);
                        LogHelper.LogInfo("Exiting after manager start post successful installation");
                        this.Bootstrapper.Engine.Quit((int)this.InstallationResult);
                    }
                }
            }
            // These resets run on every path through the handler and switch the window to its
            // result view.
            IsThinking = false;
            this.InstallEnabled = false;
            this.UninstallEnabled = false;
            this.CloseEnabled = true;
            this.DisplayResult = true;

            // The value is ignored; the assignment makes the setter rebuild the text from the new
            // result.
            this.InstallationResultDisplay = "test";
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Only the manager package drives the UI; detection results for other packages are
            // ignored.
            if (e.PackageId == "CD.Installer.ApplicationManager")
            {
                // Absent: install becomes available unless this run is an uninstall.
                if (e.State == PackageState.Absent)
                {
                    if (this.Bootstrapper.Command.Action != LaunchAction.Uninstall)
                    {
                        this.InstallEnabled = true;
                    }
                }
                else if (e.State == PackageState.Present)
                {
                    // Present: an uninstall run enables uninstall. Any other run starts the
                    // installed manager, silently unless the display is full, and quits with 0.
                    if (this.Bootstrapper.Command.Action == LaunchAction.Uninstall)
                    {
                        this.UninstallEnabled = true;
                    }
                    else if (this.Bootstrapper.Command.Action != LaunchAction.Uninstall)
                    {
                        LogHelper.LogInfo("Manager already installed. Starting it and exiting with success");
                        this.ManagerStarted = true;
                        LaunchManager(true, this.Bootstrapper.Command.Display != Display.Full);
                        this.Bootstrapper.Engine.Quit(0);
                    }
                }
                else if (e.State == PackageState.Obsolete)
                {
                    // Obsolete: marking the manager obsolete disables upgrade, selects the
                    // matching result text and opens the result view. Outside uninstall, the
                    // manager is also started and the bundle quits with 0.
                    this.IsManagerObsolete = true;
                    this.DisplayResult = true;
                    if (this.Bootstrapper.Command.Action != LaunchAction.Uninstall)
                    {
                        LogHelper.LogInfo("This version of installer is obsolete and Manager is already installed. Starting Manager and exiting with success");
                        this.ManagerStarted = true;
                        LaunchManager(true, this.Bootstrapper.Command.Display != Display.Full);
                        this.Bootstrapper.Engine.Quit(0);
                    }
                }
                // Refreshes the result text for whichever state was just set.
                this.InstallationResultDisplay = "update status message";
            }
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A non-negative status applies the plan with no parent window handle. A failure skips
            // Apply, keeps any UserExit already recorded and shows the result view.
            if (e.Status >= 0)
            {
                this.Bootstrapper.Engine.Apply(IntPtr.Zero);
            }
            else
            {
                if (this.InstallationResult != ActionResult.UserExit)
                {
                    this.InstallationResult = ActionResult.Failure;
                }
                IsThinking = false;
                this.CloseEnabled = true;
                this.DisplayResult = true;
                this.InstallationResultDisplay = "update status message";
            }
        }

        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // This only records completion; the available actions were set per package in
            // OnDetectPackageComplete.
            this.DetectionComplete = true;
        }

        #region Collect logs
        private void CollectLogsCommandExecute()
        {
            try
            {
                // Close stays disabled until the completion callback or the catch below restores
                // it.
                this.CloseEnabled = false;
                // The wait cursor is set on the first progress other than PromptingArchiveName, so
                // the folder picker shown before it keeps the normal cursor.
                var isFirstProgressMessage = true;

                LogHelper.SaveLogs(this.BrandName, (progress, aux) =>
                {
                    // Change mouse cursor after the first progress message so the directory selection dialog doesn't change cursor too
                    if (isFirstProgressMessage && progress != LogExporterProgress.PromptingArchiveName)
                    {
                        isFirstProgressMessage = false;
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                }, () =>
                {
                    Mouse.OverrideCursor = null;
                    this.CloseEnabled = true;
                });
            }
            catch (Exception)
            {
                // The cursor and Close are restored, then the user is told.
                Mouse.OverrideCursor = null;
                this.CloseEnabled = true;
                MessageBox.Show("Error occured when saving logs to file. Please try again.");
            }
        }
        #endregion

        #region Commands
        public RelayCommand InstallCommand
        {
            get
            {
                // Each command is created on first access and then cached. Its CanExecute reads
                // the matching enabled property, so the bound button follows that state.
                return this.installCommand ?? (this.installCommand = new RelayCommand(delegate
                {
                    this.InstallExecute();
                },
                delegate
                {
                    return this.InstallEnabled;
                }));
            }
        }

        public RelayCommand UninstallCommand
        {
            get
            {
                return this.uninstallCommand ?? (this.uninstallCommand = new RelayCommand(delegate
                {
                    this.UninstallExecute();
                },
                delegate
                {
                    return this.UninstallEnabled;
                }));
            }
        }

        public RelayCommand UpgradeCommand
        {
            get
            {
                return this.upgradeCommand ?? (this.upgradeCommand = new RelayCommand(delegate
                {
                    this.UpgradeExecute();
                },
                delegate
                {
                    return this.UpgradeEnabled;
                }));
            }
        }

        public RelayCommand ExitCommand
        {
            get
            {
                // Exit and Browse pass no CanExecute, so they can always run.
                return this.exitCommand ?? (this.exitCommand = new RelayCommand(delegate
                {
                    this.ExitExecute();
                }));
            }
        }
        public RelayCommand BrowseCommand
        {
            get
            {
                return this.browseCommand ?? (this.browseCommand = new RelayCommand(delegate
                {
                    this.BrowseInstallationFolderCommand();
                }));
            }
        }
        #endregion

        #region Browse Action
        private void BrowseInstallationFolderCommand()
        {
            // The engine variable is read under this exact name. Any ® characters at either end
            // are removed before the value is used as a folder name.
            var brandAppFamilyName = this.Bootstrapper.Engine.StringVariables["BRANDAPPFAMLILYNAME"].Trim('®');
            var folderBrowserDialog = new FolderBrowserDialog();
            // The dialog starts at the nearest existing ancestor of the current folder, but only
            // when that folder is valid.
            if (this.IsPathValid)
            {
                folderBrowserDialog.SelectedPath = FirstExistingFolderPath(this.InstallationFolder);
            }

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The check ignores case. A selection that already ends in the family name is
                // kept; otherwise the name is appended. For example, with family name X, choosing
                // C:\Programs gives C:\Programs\X.
                if (folderBrowserDialog.SelectedPath.ToLowerInvariant().EndsWith(brandAppFamilyName.ToLowerInvariant()))
                {
                    // Assigning through the property revalidates the path and updates the
                    // InstallFolder engine variable.
                    this.InstallationFolder = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    this.InstallationFolder = Path.Combine(folderBrowserDialog.SelectedPath, brandAppFamilyName);
                }
            }
        }
        #endregion

        #region Launch Manager
        public void LaunchManager(bool sendInstallDir, bool silent = false)
        {
            LogHelper.LogInfo("Same version of Application manager is already installed.");
            try
            {
                // A null BundleDirectory falls back to an empty string.
                var sourceDir = this.Bootstrapper.Engine.StringVariables["BundleDirectory"] ?? "";
                var installerDirArgument = "--installerdir";
                var langArgument = "--lang";
                var lang = CultureResources.SelectedLanguageCode;
                var launchArguments = "";
                if (sendInstallDir)
                {
                    // The directory is wrapped in quotes. With C:\Setup and language de-DE, the
                    // arguments become --installerdir "C:\Setup" --lang de-DE, each part followed
                    // by a space.
                    launchArguments += installerDirArgument + " \"" + sourceDir + "\" ";
                }
                if (lang != null)
                {
                    launchArguments += langArgument + " " + lang + " ";
                }
                // The launch outcome is only logged; nothing is returned to the caller.
                switch (ProcessHelper.LaunchManager(silent, launchArguments))
                {
                    case ProcessExecutionResult.ExecutionNotCalled:
                        LogHelper.LogError("Manager execution failed before starting the process");
                        break;
                    case ProcessExecutionResult.FileNotFound:
                        LogHelper.LogError("Manager exeution failed because a file was not found");
                        break;
                    case ProcessExecutionResult.Unknown:
                        LogHelper.LogError("Manager execution failed for an untracked reason");
                        break;
                    case ProcessExecutionResult.Sucess:
                        LogHelper.LogInfo("Manager execution successful");
                        break;
                    default:
                        LogHelper.LogError("Manager execution failed for an untracked reason");
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("Something went wrong");
                LogHelper.LogError(e.Message);
                LogHelper.LogError(e.StackTrace);
                // After logging, the exception is rethrown, so it reaches the calling handler.
                throw;
            }
        }
        #endregion

        #region Disclaimer
        public string DisclaimerFile
        {
            get
            {
                return this.disclaimerFile;
            }
            set
            {
                this.disclaimerFile = value;
                this.RaisePropertyChanged(() => this.DisclaimerFile);
            }
        }

        private void InitializeDisclaimerList()
        {
            // The list is set before the try, so any failure below leaves it empty rather than
            // null, and InitializeDisclaimer then falls back to the generic disclaimer.
            this.disclaimerFileList = new List<string>();

            try
            {
                // resource manager downgrades the resource strings to less specialized language
                // so we read the resource names manually
                var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(".g.resources"));
                if (resourceName != null)
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        using (var reader = new System.Resources.ResourceReader(stream))
                        {
                            // Only keys under the lower-case disclaimers/ prefix are kept.
                            // InitializeDisclaimer lowercases its path before calling Contains so
                            // it can match these keys.
                            this.disclaimerFileList = reader.Cast<DictionaryEntry>().Select(x => x.Key as string).Where(x => x.StartsWith("disclaimers/")).ToList();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public void InitializeDisclaimer()
        {
            // en-US is used when no language has been selected.
            var languageCode = "en-US";
            if (CultureResources.SelectedLanguageCode != null)
            {
                languageCode = CultureResources.SelectedLanguageCode;
            }

            // For example, BRANDNAME X and language fr-FR give Disclaimers/X_EULA.fr-FR.rtf, which
            // is looked up as disclaimers/x_eula.fr-fr.rtf. If that key is absent, the generic
            // English file is used without checking the list.
            var disclaimerPath = $"Disclaimers/{this.Bootstrapper.Engine.StringVariables["BRANDNAME"]}_EULA.{languageCode}.rtf";
            if (!this.disclaimerFileList.Contains(disclaimerPath.ToLower()))
            {
                disclaimerPath = $"Disclaimers/EULA.en-US.rtf";
            }

            // DisclaimerFile keeps the original casing, not the lowercased lookup key.
            this.DisclaimerFile = disclaimerPath;
        }
        #endregion

        /// <summary>
        /// Walks up the parent folders recursively until one exists. For example, C:\A\B\C where
        /// only C:\A exists returns C:\A. An empty string comes back when no ancestor exists.
        /// </summary>
        public string FirstExistingFolderPath(string path)
        {
            if (Directory.Exists(path))
            {
                return path;
            }
            var parent = Directory.GetParent(path);
            if (parent == null)
            {
                return string.Empty;
            }
            return FirstExistingFolderPath(parent.FullName);
        }
        /// <summary>
        /// Picks the disclaimer again for the current language and re-raises ProgressText so its
        /// localized text is refreshed.
        /// </summary>
        public void UpdateLocalizedElements()
        {
            this.InitializeDisclaimer();
            this.RaisePropertyChanged(() => this.ProgressText);
        }
    }
}
