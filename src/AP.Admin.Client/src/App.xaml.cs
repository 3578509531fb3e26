/*
 * Entry point of the admin client. Main resolves the configured brand and then runs a
 * single-instance WPF application. On startup the application sets up file logging, applies the
 * skin and theme, loads the help configuration and runs the MEF bootstrapper, which creates and
 * shows the shell. Logging takes its level, file name and event source names from app settings and
 * writes a rolling flat file under the install root.
 */
namespace Eldatix.CD.Admin.Client
{
    using System;
    using System.Configuration;
    using System.Diagnostics.Tracing;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;

    using Elysium;

    using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
    using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
    using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

    using Eldatix.AP.Presentation.Skins;
    using Eldatix.AP.SingleInstanceApplication;
    using Eldatix.CD.Admin.Client.Helpers;
    using Eldatix.CD.Admin.Client.Logging;
    using Eldatix.CD.BrandsRepository;
    using Eldatix.CD.Deployment.Metadata;

    using EventLogFormatter = Logging.EventTextFormatter;

    public partial class App : SingleInstanceWpfApplication
    {
        public static Brand Brand { get; private set; }

        [STAThread]
        public static void Main()
        {
            // The brand is set before the application is constructed because MainWindow reads
            // App.Brand.Icon in its constructor.
            Brand = BrandsRepository.Default.GetBrand(ConfigurationManager.AppSettings["Brand"]);
            
            // Application is run in the context of an AppDomain, starting with the Main() 
            // method. A custom version of the Application object can be used, as follows:
            var app = new App();            
            app.InitializeComponent();
            app.Run();
        }

        private App()
            : base("Eldatix.CD.Admin.Client", SingleAppInstanceMode.Default)
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Logging starts before the base startup and the bootstrapper, so the listener is
            // already attached when InitializeShell writes the Starting event.
            InitializeLogging();
            base.OnStartup(e);
            ThemedWindow.ApplySkin(ConfigurationManager.AppSettings.Get("Brand"));
            Manager.Apply(this, Theme.Light, AccentBrushes.Blue, Brushes.White);
            AdminClientHelpIdMap.LoadHelpConfig();

            // Create and run the bootstrapper, as follows:
            var bootstrapper = new Bootstrapper();
            bootstrapper.Run();
        }

        private void InitializeLogging()
        {
            EventLevel eventLevel;
            // A missing LogLevel setting, or one that does not parse as an EventLevel, falls back
            // to Informational.
            if (!Enum.TryParse(ConfigurationManager.AppSettings["LogLevel"], out eventLevel))
            {
                eventLevel = EventLevel.Informational;
            }

            string installRoot = DeploymentEnvironment.InstallRoot;
            // For example, install root C:\X and LogFile admin.log give
            // C:\X\Logs\Administration\admin.log.
            string logFile = Path.Combine(installRoot, "Logs\\Administration", ConfigurationManager.AppSettings["LogFile"]);

            StartListener(logFile, eventLevel, GetEventSourceNames());
        }

        private static string[] GetEventSourceNames()
        {
            string configuredEventSourceNames = ConfigurationManager.AppSettings["EventSourceNames"];
            if (!string.IsNullOrEmpty(configuredEventSourceNames))
            {
                // The names are split on commas without trimming, so any spaces around the commas
                // stay part of the names.
                return configuredEventSourceNames.Split(',');
            }

            // An empty array means the listener enables no event sources at all.
            return new string[0];
        }

        private void StartListener(string logFile, EventLevel eventLevel, params string[] sourceNames)
        {
            var listener = new ObservableEventListener();

            foreach (var sourceName in sourceNames)
            {
                listener.EnableEvents(sourceName, eventLevel, EventKeywords.All);
            }

            // The file rolls daily and by size, an existing archive name gets an incremented
            // suffix, at most 100 archives are kept, and writes are asynchronous.
            listener.LogToRollingFlatFile(logFile, 10 * 1024 * 1024, "yyyy-MM-dd", RollFileExistsBehavior.Increment, RollInterval.Day, new EventLogFormatter(), 100, true);
        }
    }
}
