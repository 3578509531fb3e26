/*
 * Starts the manager process. Initialize parses the command line into the caller's options type,
 * shows the brand splash screen, starts file logging and records the elevation status. It then
 * builds a MEF container from the entry assembly and the CD.*.dll files next to it, copies options
 * into the exported installer and global configuration, and loads any saved settings. Finally it
 * sets the thread culture, optionally self-updates, and cleans temporary folders. Initialize
 * stores the options type and the application in static fields, and GetCmdLineOptionName and
 * Restart read them, so Initialize must run first.
 */
using WELTEDEX.Presentation.UI.Utility.SkinManifests;
using Eldatix.AP.SingleInstanceApplication;
using CommandLine;
using Newtonsoft.Json;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.SelfUpdater;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager
{
    public static class ManagerApplication
    {
        public const string GuiApplicationName = "Eldatix.CD.Manager.Gui";
        public const string ConsoleApplicationName = "Eldatix.CD.Manager.Console";
        /// <summary>
        /// The update-check and package-download codes reuse the values 0 and 1, so a caller must
        /// know which operation ran to read the exit code.
        /// </summary>
        public const int ErrorExitCode = 1000;
        public const int InstanceRunCanceledExitCode = 111;
        public const int OtherInstanceRuningExitCode = 99;
        public const int ManagerUpgradedExitCode = 88;
        public const int RestartInElevatedModeExitCode = 77;
        public const int NotElevatedExitCode = 66;
        public const int UpdateNotNecessaryExitCode = 2;
        public const int UpdateAvailableExitCode = 1;
        public const int NoUpdateAvailableExitCode = 0;
        public const int DownloadPackagesFailedExitCode = 1;
        public const int DownloadPackagesSuccessExitCode = 0;

        private const string ParsingCmdLineArgumentsFailed = "Parsing command line arguments failed";

        private static Type _optionsType;
        private static SingletonApplication _application; 

        /// <summary>
        /// Any failure after parsing is logged as a startup error and rethrown, so the caller
        /// decides how the process exits.
        /// </summary>
        public static InitializationResult Initialize<TOptions>(
            Assembly assembly,
            SingletonApplication application, 
            string[] commandLineArgs, 
            Action<Assembly, string> showSplashScreenForBrand) where TOptions : CommonOptions, new()
        {
            _optionsType = typeof(TOptions);
            _application = application;

            var parsedArgs = Parser.Default.ParseArguments<TOptions>(commandLineArgs);

            // When parsing produces no value, defaults are used, so the splash screen and the
            // event listener still start before the parse errors are reported.
            var options = parsedArgs.Value ?? new TOptions();

            var libAssembly = typeof(SkinProviderFactory).Assembly;
            showSplashScreenForBrand(libAssembly, GlobalConfiguration.Brand.SplashScreen);

            // Started before the parse-error check so that the StartupError written just below
            // already goes to the log file.
            StartEventListener(options);

            if (parsedArgs.Errors.Any())
            {
                ManagerEventSource.Log.StartupError($"{ParsingCmdLineArgumentsFailed}: {string.Join(" ", commandLineArgs)}");
                throw new InitializationException(ParsingCmdLineArgumentsFailed);
            }

            ElevationStatus status;
            using (new PerformanceLogger("GetElevationStatus()"))
            {
                status = Process.GetCurrentProcess().GetElevationStatus();
                ManagerEventSource.Log.Starting($"Version: {GetCurrentVersion()}, Elevation status: {status}, Command line arguments: {string.Join(" ", commandLineArgs)}");
            }

            try
            {
                // A non-empty RunFrom marks a restarted run that resumes from saved state; this
                // flag is returned as ElevationRequired.
                var isRestartInstallerRequest = !string.IsNullOrEmpty(options.RunFrom);
                bool isElevated = status == ElevationStatus.Elevated;

                CompositionContainer compositionContainer;
                using (new PerformanceLogger("CreateMefContainer()"))
                    compositionContainer = CreateMefContainer(assembly);

                GlobalConfiguration globalConfiguration;
                using (new PerformanceLogger("GetExportedValues"))
                {
                    var installer = compositionContainer.GetExportedValue<IInstaller>();
                    installer.Options.InstallationContinuesAfterWindowsRestart = options.InstallationContinuesAfterWindowsRestart;
                    installer.Options.ForcePackageDownloadFromInstallationSource = options.ForcePackageDownload;

                    globalConfiguration = compositionContainer.GetExportedValue<GlobalConfiguration>();
                    // StartEventListener has already filled LogFileName when none was given, so
                    // the generated file name is stored here.
                    globalConfiguration.LogFile = options.LogFileName;
                }

                // Runs before the language override and the culture setup, because both read
                // InstallerSettings.Language after the saved settings are loaded.
                using (new PerformanceLogger("LoadConfigurationFromRepositories()"))
                    LoadConfigurationFromRepositories(options, globalConfiguration);

                // A language given on the command line is saved, so later runs without the option
                // keep it.
                if (!string.IsNullOrEmpty(options.Language))
                {
                    globalConfiguration.InstallerSettings.Language = options.Language;
                    globalConfiguration.Save();
                }

                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(globalConfiguration.InstallerSettings.Language);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(globalConfiguration.InstallerSettings.Language);

                if (ShouldCheckForUpdates(options))
                {
                    ManagerEventSource.Log.Starting("Checking for update of CD.Manager package");
                    UpdateToLatestVersion(application, globalConfiguration.InstallerSettings.SourceLocation, options.NoRestartAfterSelfUpdate, commandLineArgs);
                }
                else
                {
                    // The lambda's parameter is TOptions, so the attributed override is resolved
                    // directly without a type hint.
                    var noSelfUpdateOption = CommonOptions.GetOptionName<TOptions, bool>(o => o.NoSelfUpdate);
                    ManagerEventSource.Log.Starting($"{noSelfUpdateOption} command line argument provided -> skipping check for update of CD.Manager package");
                }

                ApplicationInfoProvider.CleanupTempDirectory();

                // Runs in the background without being awaited; DeleteTempFolders swallows all
                // exceptions, so a cleanup failure cannot fail startup.
                Task.Run(() => DeleteTempFolders());

                return new InitializationResult(compositionContainer, isRestartInstallerRequest, isElevated);
            }
            catch (CompositionException ex)
            {
                ManagerEventSource.Log.StartupError(ex);
                throw;
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.StartupError(ex);
                throw;
            }
        }

        /// <summary>
        /// Decodes the entry assembly's CodeBase URI into a file path, so escapes such as %20
        /// become spaces, and returns its directory.
        /// </summary>
        public static string ManagerDirectory
        {
            get
            {
                var uri = new UriBuilder(Assembly.GetEntryAssembly().CodeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        private static void DeleteTempFolders()
        {
            try
            {
                DirectoryHelper.CleanUpTempDirectories();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses the options type stored by Initialize as the hint. Before Initialize runs the hint
        /// is null, and the abstract CommonOptions property, which has no attribute, is found.
        /// </summary>
        internal static string GetCmdLineOptionName<T>(Expression<Func<CommonOptions, T>> propertyLambda)
        {
            return CommonOptions.GetOptionName(propertyLambda, _optionsType);
        }

        /// <summary>
        /// Restart state from RunFrom is loaded first, then the installer directory settings, which
        /// are also saved.
        /// </summary>
        private static void LoadConfigurationFromRepositories(CommonOptions options, GlobalConfiguration globalConfiguration)
        {
            LoadTemporaryConfiguration(options, globalConfiguration);
            LoadConfigurationFromInstallDir(options, globalConfiguration);
        }

        private static void LoadTemporaryConfiguration(CommonOptions options, GlobalConfiguration globalConfiguration)
        {
            if (string.IsNullOrEmpty(options.RunFrom))
            {
                return;
            }

            // Only reached on a restarted run; the installer settings and the restart manager
            // state are both read from the RunFrom folder.
            var installerSettingsRepository = new Common.Repositories.InstallerSettingsRepository(Path.Combine(options.RunFrom, "Installer.state"));
            globalConfiguration.LoadFrom(installerSettingsRepository);

            var restartManagerState = new Repositories.RestartManagerStateRepository(options.RunFrom);
            // The restart state holds the service password only in encrypted form; the getter
            // returns the decrypted value.
            globalConfiguration.InstallerSettings.Password = restartManagerState.Instance.WindowsServicePassword;
        }

        private static void LoadConfigurationFromInstallDir(CommonOptions options, GlobalConfiguration globalConfiguration)
        {
            if (string.IsNullOrEmpty(options?.InstallerDir))
            {
                ManagerEventSource.Log.SetupStateFileNotFound(options?.InstallerDir);
                return;
            }
            var setupSettingsRepository = new Common.Repositories.SetupSettingsRepository(options.InstallerDir);
            // An empty SourceLocation is logged but not rejected; the settings are still loaded
            // and saved below.
            if (string.IsNullOrEmpty(setupSettingsRepository?.Instance?.SourceLocation))
            {
                ManagerEventSource.Log.SetupStateFileSourceLocationEmpty();
            }
            else
            {
                var uri = new Uri(setupSettingsRepository.Instance.SourceLocation, UriKind.RelativeOrAbsolute);

                // A relative source location is stored relative to the installer directory, so it
                // is made absolute before it reaches the global configuration.
                if (!uri.IsAbsoluteUri)
                    setupSettingsRepository.Instance.SourceLocation = GetFullPath(options.InstallerDir, setupSettingsRepository.Instance.SourceLocation);
            }

            globalConfiguration.LoadFrom(setupSettingsRepository);

            globalConfiguration.Save();
        }

        static string GetFullPath(string basePath, string relativePath)
        {
            // Path.Combine returns the second path alone when it is rooted, so a single leading
            // separator is dropped first. For example, "C:\Setup" with "\Packages" becomes
            // "C:\Setup\Packages". A path starting with two separators, such as a UNC path, is
            // left unchanged.
            if (relativePath.FirstOrDefault() == Path.DirectorySeparatorChar && relativePath.Skip(1).FirstOrDefault() != Path.DirectorySeparatorChar)
                relativePath = relativePath.Substring(1); // Trim directory separator in very beginning of the path

            var combinedPath = Path.Combine(basePath, relativePath);
            try
            {
                // DirectoryInfo normalizes the path, for example resolving ".." segments. If the
                // path cannot be built, the uncombined result is returned instead.
                var fullPath = new DirectoryInfo(combinedPath);
                return fullPath.FullName;
            }
            catch
            {
                return combinedPath;
            }
        }

        private static void UpdateToLatestVersion(
            SingletonApplication application,
            string source,
            bool noRestartAfterSelfUpdate,
            IEnumerable<string> commandLineArgs)
        {
            // The no-self-update option is added to the restart arguments, so the updated process
            // does not check for an update again. Union also drops duplicates, so the option
            // appears only once if it was already given.
            var noselfupdateOption = GetCmdLineOptionName(opt => opt.NoSelfUpdate);
            try
            {
                new SelfUpdater.SelfUpdater(
                    application,
                    GlobalConfiguration.Brand.Id,
                    GlobalConfiguration.AppSettings.NugetPackageId,
                    GetCurrentVersion(),
                    source,
                    PlatformFoldersHelper.GetDataFolder(PlatformFolders.CdManager_PHS),
                    commandLineArgs.Union(new[] { noselfupdateOption }),
                    ManagerUpgradedExitCode
                    ).UpdateToLatestVersion(!noRestartAfterSelfUpdate);
            }
            catch (Exception ex)
            {
                ManagerEventSource.Log.ManagerUpdateFailed(ex.ToString());
            }
        }

        private static Version GetCurrentVersion()
        {
            return GetCdManagerAssembly().GetName().Version;
        }

        public static void Restart(string[] arguments, int exitCode, bool startInElevatedMode = false)
        {
            _application.Restart(arguments, exitCode, startInElevatedMode, false);
        }

        /// <summary>
        /// Composes from three sources: the given assembly, CD.*.dll beside it, and the Lib
        /// subfolder when it exists. DisableSilentRejection turns an unsatisfied import into an
        /// exception instead of silently dropping the part.
        /// </summary>
        private static CompositionContainer CreateMefContainer(Assembly assembly, Action<CompositionContainer> adjustComposition = null)
        {
            var searchPattern = "CD.*.dll";
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(assembly),
                new DirectoryCatalog(Path.GetDirectoryName(assembly.Location), searchPattern)
                );

            var libDir = Path.Combine(Path.GetDirectoryName(assembly.Location), "Lib");
            if (Directory.Exists(libDir))
                catalog.Catalogs.Add(new DirectoryCatalog(libDir, searchPattern));

            var container = new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection);
            adjustComposition?.Invoke(container);
            // Registers the container as an export of itself, so composed parts can import it.
            container.ComposeExportedValue(container);

            return container;
        }

        private static void StartEventListener(CommonOptions options)
        {
            if (options == null)
                return;

            string fileName;
            // An existing log file name is resolved through GetExistingLogFileName. Otherwise a
            // new "_Main" log name is generated and written back to the options, so later code
            // uses the same file.
            if (!string.IsNullOrEmpty(options?.LogFileName))
            {
                fileName = GlobalConfiguration.GetExistingLogFileName(options.LogFileName);
            }
            else
            {
                fileName = GlobalConfiguration.GetLogFilename("_Main");
                options.LogFileName = fileName;
            }

            var sourceNames = GetEventSourceNames();

            FileEventListener.StartListen(fileName, sourceNames);
        }

        private static string[] GetEventSourceNames()
        {
            var sourceNamesString = GlobalConfiguration.AppSettings.EventSourceNames;
            if (!string.IsNullOrEmpty(sourceNamesString))
            {
                // Splits on commas without trimming or dropping empty entries, so "A,B" gives two
                // names. An unset setting gives an empty array.
                return sourceNamesString.Split(',');
            }

            return new string[] { };
        }

        private static Assembly GetCdManagerAssembly()
        {
            return typeof(ManagerApplication).Assembly;
        }

        private static bool ShouldCheckForUpdates(CommonOptions options)
        {
            // A missing options object means no opt-out, so updates are checked.
            if (options == null)
                return true;

            return !options.NoSelfUpdate;
        }

        public class InitializationResult
        {
            internal InitializationResult(CompositionContainer compositionContainer, bool elevationRequired, bool isElevated)
            {
                CompositionContainer = compositionContainer;
                ElevationRequired = elevationRequired;
                IsElevated = isElevated;
            }

            public CompositionContainer CompositionContainer { get; }
            public bool ElevationRequired { get; }
            public bool IsElevated { get; }
        }
    }
}
