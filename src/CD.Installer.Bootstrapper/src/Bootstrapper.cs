/*
 * Hosts the Burn engine's custom bootstrapper application. Run registers this instance with the
 * helpers and reads the bundle Id from the manifest. It then fixes the bundle directory, loads the
 * state-file settings and resolves the source location. Last, it builds a MainViewModel for one of
 * two paths: an unattended path that starts the requested action and quits from ApplyComplete, or
 * an interactive path that may show MainView, pumps the dispatcher and quits with the view model's
 * result. Branding must be filled before brand variables are read into the view model. Unhandled
 * exceptions anywhere in the AppDomain are logged and the logs saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Eldatix.CD.Installer.Bootstrapper.Helpers;
using Eldatix.CD.Installer.Bootstrapper.Models;
using Eldatix.CD.Installer.Bootstrapper.ViewModels;
using Eldatix.CD.Installer.Bootstrapper.Views;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Eldatix.AP.Presentation.Skins;

namespace Eldatix.CD.Installer.Bootstrapper
{
    /// <summary>
    /// The Host Software Burn custom bootstrapper application.
    /// </summary>
    public class Bootstrapper : BootstrapperApplication
    {
        /// <summary>
        /// Path relative to the install folder, combined in Run into
        /// BrandInfoHelper.ManagerExePath; Constants.ManagerGuiRelativePath holds the same text.
        /// </summary>
        private const string _managerExeRelPath = @"Source\Manager\CD.Manager.Gui.exe";

        /// <summary>
        /// Settings file name, looked up in the bundle directory, so C:\Setup gives
        /// C:\Setup\Setup.state.
        /// </summary>
        public const string StateFileName = "Setup.state";

        #region Fields

        /// <summary>
        /// Namespace for the Burn XML manifest.
        /// </summary>
        private readonly XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
        #endregion
        #region Constructors
        public Bootstrapper()
        {
            // Subscribed in the constructor so failures during Run are already logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Dispatcher of the thread that runs Run; LanguageViewModel posts culture changes to it,
        /// and the window's Closed handler shuts it down.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }

        /// <summary>
        /// Reads and parses BootstrapperApplicationData.xml beside this assembly on every access
        /// and returns its root element; the result is null if the root is not
        /// BootstrapperApplicationData in the manifest namespace.
        /// </summary>
        public XElement ApplicationData
        {
            get
            {
                string dataPath = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location),
                                               "BootstrapperApplicationData.xml");
                using (StreamReader reader = new StreamReader(dataPath))
                {
                    XDocument manifest = XDocument.Parse(reader.ReadToEnd());
                    return manifest.Element(ManifestNamespace + Constants.BundleXmlDataElement);
                }
            }
        }

        public SetupSettingsRepository SetupSettings;

        public string StateFilePath;

        private bool isBrandMatching;

        #endregion
        #region Methods

        /// <summary>
        /// Runs the boostrapper application.
        /// </summary>
        protected override void Run()
        {
            //Register all helpers
            LogHelper.CurrentBootstrapper = this;
            ProcessHelper.CurrentBootstrapper = this;
            BrandInfoHelper.CurrentBootstrapper = this;
            VersionHelper.CurrentBootstrapper = this;

            //Calculate Manager path
            BrandInfoHelper.ManagerExePath = Path.Combine(Engine.StringVariables[Constants.varInstallFolder],
                                                          _managerExeRelPath);
            // Get the manifest
            XElement manifest = ApplicationData;
            // Copies the Id attribute of WixBundleProperties into the BUNDLEPRODUCTCODE engine
            // variable; a missing element or attribute throws NullReferenceException here.
            Engine.StringVariables[Constants.BundleIdPropName] =
                manifest.Element(ManifestNamespace + Constants.BundleXmlPropsElement)
                        .Attribute(Constants.BundleXmlIdAttribute)
                        .Value;

            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;


            //now figure out the source directory
            Engine.StringVariables[Constants.VarBundleDir] = ProcessHelper.GetBundleExecDir().TrimEnd(Convert.ToChar(@"\"));

            LogHelper.LogInfo("Begin Bootstrapper's Run()");


            // The bundle directory must be set first, because both this path and
            // PopulateSourceLocation depend on it.
            StateFilePath = Path.Combine(Engine.StringVariables[Constants.VarBundleDir], StateFileName);
            SetupSettings = new SetupSettingsRepository(StateFilePath);

            PopulateSourceLocation(SetupSettings.Instance.SourceLocation);

            // Computed once and passed to whichever MainViewModel is built below.
            Dictionary<string, bool> upgradePossibility = VersionHelper.IsUpgradePossible();

            // Unattended path: not resuming after a pending reboot, and either no UI was requested
            // or this run is an upgrade of a related bundle. A quiet install therefore takes this
            // branch, while a run resuming after a reboot always takes the interactive branch.
            if (Command.Resume != ResumeType.RebootPending &&
                (Command.Display == Display.None || Command.Relation == RelationType.Upgrade))
            {
                this.ApplyComplete += delegate (object sender, ApplyCompleteEventArgs e)
                {
                    // Burn reports an HRESULT, so any non-negative status counts as success and
                    // any negative one as failure.
                    ActionResult result = e.Status >= 0 ? ActionResult.Success : ActionResult.Failure;
                    Engine.Quit((int)result);
                };
                MainViewModel viewModel = new MainViewModel(this, upgradePossibility);

                // Fills the brand engine variables and isBrandMatching; the next three lines read
                // those values, so this call must come first.
                UpdateBranding();
                viewModel.BrandName = Engine.StringVariables[Constants.varBrandName];
                viewModel.BrandAppFamilyName = Engine.StringVariables[Constants.varBrandAppFamlilyName];
                viewModel.InitializeDisclaimer(); // should be called here after brand info has been set
                if (VersionHelper.IsSomeProductInstalled())
                {
                    // isBrandMatching is only computed when a product is installed, so it is
                    // copied under the same check.
                    viewModel.IsBrandMatching = isBrandMatching;
                }

                if (Directory.Exists(Engine.StringVariables[Constants.varInstallFolder]))
                {
                    viewModel.InstallationFolder = Engine.StringVariables[Constants.varInstallFolder];
                }
                else
                {
                    // Default folder is CommonApplicationData plus the family name with ® trimmed
                    // from its ends, so "Foo®" gives C:\ProgramData\Foo.
                    viewModel.InstallationFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        Engine.StringVariables[Constants.varBrandAppFamlilyName].Trim('®'));
                }

                // Blocks this thread for up to ten seconds while detection runs.
                WaitForDetect(viewModel);

                if (!viewModel.ManagerStarted)
                {
                    // Even without a window, a WPF Application with skin and resources must exist
                    // before the action runs.
                    CreateFakeApp();
                }

                // The action comes straight from the command line, with no user input.
                if (Command.Action == LaunchAction.Uninstall)
                {
                    viewModel.UninstallExecute();
                }
                else if (Command.Action == LaunchAction.Install)
                {
                    viewModel.InstallExecute();
                }
            }
            else
            {
                MainViewModel viewModel = new MainViewModel(this, upgradePossibility);
                UpdateBranding();
                viewModel.BrandName = Engine.StringVariables[Constants.varBrandName];
                viewModel.BrandAppFamilyName = Engine.StringVariables[Constants.varBrandAppFamlilyName];
                viewModel.InitializeDisclaimer(); // should be called here after brand info has been set
                if (VersionHelper.IsSomeProductInstalled())
                {
                    viewModel.IsBrandMatching = isBrandMatching;
                }

                if (Directory.Exists(Engine.StringVariables[Constants.varInstallFolder]))
                {
                    viewModel.InstallationFolder = Engine.StringVariables[Constants.varInstallFolder];
                }
                else
                {
                    viewModel.InstallationFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        Engine.StringVariables[Constants.varBrandAppFamlilyName].Trim('®'));
                }

                WaitForDetect(viewModel);

                if (!viewModel.ManagerStarted)
                {
                    CreateFakeApp();
                    MainView mainWindow = new MainView();
                    Application.Current.MainWindow = mainWindow;
                    mainWindow.DataContext = viewModel;

                    // Closing the window ends Dispatcher.Run below, which lets Engine.Quit report
                    // the result.
                    mainWindow.Closed += delegate
                    {
                        BootstrapperDispatcher.InvokeShutdown();
                    };

                    mainWindow.Show();
                }

                // Pumps messages until the dispatcher is shut down; in this class only the
                // window's Closed handler does that.
                Dispatcher.Run();
                Engine.Quit((int)viewModel.InstallationResult);
            }
        }

        /// <summary>
        /// Creates the WPF Application only once, when Application.Current is null. It applies the
        /// skin for the brand name and loads the two resource dictionaries, and the new instance
        /// becomes Application.Current.
        /// </summary>
        public void CreateFakeApp()
        {
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };

                // Apply skin and resources
                ThemedWindow.ApplySkin(Engine.StringVariables[Constants.varBrandName], null);
                ThemedWindow.LoadResource(new Uri("CD.Installer.Bootstrapper;component/DataTemplates.xaml",
                                                 UriKind.Relative));
                ThemedWindow.LoadResource(new Uri("CD.Installer.Bootstrapper;component/Resources.xaml",
                                                  UriKind.Relative));
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs the message and stack trace, then saves the logs under the brand name.
            LogApplicationWideError(e.ExceptionObject as Exception);
            LogHelper.SaveLogs(Engine.StringVariables[Constants.varBrandName], null, null);
        }

        private void LogApplicationWideError(Exception ex)
        {
            // Writes "Error occurred: " with the message and stack trace, then adds the inner
            // exception's message and stack trace, one level deep only.
            StringBuilder sb = new StringBuilder();
            sb.Append("Error occurred: ");
            sb.AppendLine(ex.Message);
            sb.AppendLine(ex.StackTrace);

            if (ex.InnerException != null)
            {
                sb.AppendLine("Inner error: " + ex.InnerException.Message);
                sb.AppendLine(ex.InnerException.StackTrace);
            }

            LogHelper.LogError(sb.ToString());
        }

        /// <summary>
        /// Uses SetupSettings when the state file was loaded and the default brand otherwise. Brand
        /// matching is only checked when a product is already installed, so isBrandMatching keeps
        /// its earlier value in the other case.
        /// </summary>
        public void UpdateBranding()
        {
            if (SetupSettings != null)
            {
                BrandInfoHelper.FillBrandInfo(SetupSettings);
            }
            else
            {
                BrandInfoHelper.FillDefaultBrandInfo();
            }

            if (VersionHelper.IsSomeProductInstalled())
            {
                isBrandMatching = BrandInfoHelper.IsBrandMatching();
            }

        }

        /// <summary>
        /// A null path leaves SOURCELOCATION untouched. http, https or ftp URLs and rooted paths
        /// are stored as given, and any other path is joined to the bundle directory, so "Media"
        /// with C:\Setup gives C:\Setup\Media.
        /// </summary>
        private void PopulateSourceLocation(string path)
        {
            if (path != null)
            {
                string urlPattern = "^https?://|^ftp://";

                if (Regex.Match(path, urlPattern).Success)
                {
                    Engine.StringVariables[Constants.varSourceLocation] = path;
                    return;
                }

                if (Path.IsPathRooted(path))
                {
                    Engine.StringVariables[Constants.varSourceLocation] = path;
                    return;
                }

                string absolutePath = Path.Combine(Engine.StringVariables[Constants.VarBundleDir], path);

                Engine.StringVariables[Constants.varSourceLocation] = absolutePath;
            }
        }

        /// <summary>
        /// Polls every 250 ms for at most ten seconds (about 40 checks) and returns when time runs
        /// out, even if detection has not finished.
        /// </summary>
        private void WaitForDetect(MainViewModel viewModel)
        {
            DateTime maxWaitTime = DateTime.Now.AddSeconds(10);
            while (!viewModel.DetectionComplete && maxWaitTime > DateTime.Now)
            {
                Thread.Sleep(250);
            }
        }

        #endregion
    }
}
