/*
 * Keeps the installer's working settings. It maps the stored installer settings into a private
 * copy and fills in missing language, source location and server URL. Setup settings can be laid
 * over that copy, and Save writes it back to the repository. Static state is created once per
 * process: the lazily mapped app settings, the log file prefix and the default source location.
 * The constructor loads from its repository first. ChangeSourceLocation, or the setup overlay,
 * sets two flags that Save reads to decide whether a new source location is written or the stored
 * one is kept.
 */
using AutoMapper;
using ConfigMapping;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using Brand = Eldatix.CD.BrandsRepository.Brand;

namespace Eldatix.CD.Manager.Configuration
{
    /// <summary>
    /// Exported for MEF composition; the container builds it through the importing constructor,
    /// which loads the stored settings at once.
    /// </summary>
    [Export]
    public class GlobalConfiguration
    {
        private readonly InstallerSettingsRepository _installerSettingsRepository;
        /// <summary>
        /// Working copy of the settings. The repository instance is mapped into it and back, so
        /// edits here reach the repository only on Save.
        /// </summary>
        private readonly InstallerSettings _installerSettings = new InstallerSettings();
        private const string IntegrationSettingsFile = "IntegrationSettings.xml";

        /// <summary>
        /// Set once at type initialization, so every name from GetLogFilename in one process shares
        /// the same yyyyMMddHHmmss timestamp.
        /// </summary>
        private static readonly string LogFileNamePrefix;
        private static readonly Lazy<IAppSettings> AppSettingsLazy;
        /// <summary>
        /// Maps InstallerSettings onto InstallerSettings and is used in both directions: repository
        /// instance to working copy on load, and working copy to repository instance on Save.
        /// </summary>
        private static readonly Lazy<IMapper> InstallerSettingsMapper;
        /// <summary>
        /// Written only by ChangeSourceLocation and read only by Save.
        /// </summary>
        private bool _persistSource = false;
        private bool _forcePersistSource = false;

        /// <summary>
        /// The Lazy runs ConfigMapper.Map on first access and returns that same object afterwards.
        /// </summary>
        public static IAppSettings AppSettings => AppSettingsLazy.Value;

        public IInstallerSettings InstallerSettings => _installerSettings;

        /// <summary>
        /// Falls back to "BrameNia" when the environment names no brand. The brand is looked up
        /// again on every access.
        /// </summary>
        public static Brand Brand
        {
            get
            {
                var brandName = DeploymentEnvironment.Brand;
                if (string.IsNullOrEmpty(brandName))
                {
                    brandName = "BrameNia";
                }
                return Eldatix.CD.BrandsRepository.BrandsRepository.Default.GetBrand(brandName);
            }
        }

        static GlobalConfiguration()
        {
            InstallerSettingsMapper = new Lazy<IMapper>(() => new MapperConfiguration(conf =>
            {
                conf.CreateMap<InstallerSettings, InstallerSettings>();
            }).CreateMapper());
            AppSettingsLazy = new Lazy<IAppSettings>(ConfigMapper.Map<IAppSettings>);
            LogFileNamePrefix = $@"CD.Manager_{DateTime.Now:yyyyMMddHHmmss}";
            // Assigned here, before any instance exists, so LoadFrom can always fall back to it.
            OriginalSourceLocation = GetOriginalSourceLocation();
        }

        [ImportingConstructor]
        public GlobalConfiguration(InstallerSettingsRepository installerSettingsRepository)
        {
            if (installerSettingsRepository == null)
            {
                throw new ArgumentNullException(nameof(installerSettingsRepository));
            }
            _installerSettingsRepository = installerSettingsRepository;
            // The repository is also kept in a field, because the setup overlay reads its stored
            // source location and Save writes back to it.
            LoadFrom(_installerSettingsRepository);
        }

        private static string OriginalSourceLocation { get; }

        public string LogFile { get; set; }

        public void SetServerHost(ServerUri serverUri)
        {
            _installerSettings.ServerUrl = serverUri;
        }

        /// <summary>
        /// Maps the given repository's settings into the working copy and then fills gaps. Save
        /// still writes to the repository passed to the constructor, not to this argument.
        /// </summary>
        public void LoadFrom(InstallerSettingsRepository installerSettingsRepository)
        {
            if (installerSettingsRepository == null)
            {
                throw new ArgumentNullException(nameof(installerSettingsRepository));
            }

            // Map(source, destination) overwrites the existing working copy in place, so
            // references already handed out through InstallerSettings stay valid.
            InstallerSettingsMapper.Value.Map(installerSettingsRepository.Instance, InstallerSettings);

            if (string.IsNullOrEmpty(InstallerSettings.Language))
            {
                // An empty language falls back to the current UI culture name, for example
                // "de-DE".
                _installerSettings.Language = Thread.CurrentThread.CurrentUICulture.Name;
            }

            if (string.IsNullOrEmpty(InstallerSettings.SourceLocation))
            {
                _installerSettings.SourceLocation = OriginalSourceLocation;
            }

            if (InstallerSettings.ServerUrl == null)
            {
                // DefaultServerHostUrl is used as a format string whose {0} receives "localhost".
                _installerSettings.ServerUrl = ServerUri.Parse(string.Format(AppSettings.DefaultServerHostUrl, "localhost"));
            }
        }

        public void LoadFrom(SetupSettingsRepository setupRepository)
        {
            if (setupRepository == null)
            {
                throw new ArgumentNullException(nameof(setupRepository));
            }

            // A null setup instance yields a null location, so the source location is left alone.
            var setupSourceLoc = setupRepository.Instance?.SourceLocation;
            // Reads the stored value, not the working copy, so a default filled in by LoadFrom
            // does not count as already set.
            var runtimeSourceLoc = _installerSettingsRepository.Instance.SourceLocation;

            if (!string.IsNullOrEmpty(setupSourceLoc))
            {
                // The setup location wins only when setup forces it or the stored location is
                // blank. It is applied with persist and force, so Save writes it without the
                // existence check.
                if ((setupRepository.Instance?.ForceSourceLocation ?? false)
                    || string.IsNullOrWhiteSpace(runtimeSourceLoc))
                {
                    ChangeSourceLocation(setupSourceLoc, persist: true, force: true);
                }
            }

            // Server mode changes only when setup supplies a value; null leaves the loaded value
            // as it is.
            var isServerMode = setupRepository.Instance?.IsServerMode;
            if (isServerMode != null)
            {
                _installerSettings.IsServerMode = isServerMode.Value;
            }
        }

        public void Save(string fileName = null)
        {
            // Captured before mapping, because the next line overwrites the repository's
            // SourceLocation with the working copy's value.
            var existingLoc = _installerSettingsRepository.Instance.SourceLocation;
            InstallerSettingsMapper.Value.Map(InstallerSettings, _installerSettingsRepository.Instance);

            // Unless forced, the new location is kept only if persisting was requested, it is
            // non-empty and the installation source exists. Example: ChangeSourceLocation("X",
            // persist: true) with no source at X writes the old location back, while the working
            // copy still holds "X".
            if (!_forcePersistSource)
            {
                if (!_persistSource
                    || string.IsNullOrEmpty(InstallerSettings.SourceLocation)
                    || !new InstallationSourceFactory(Brand.Id, InstallerSettings).ExistsInstallationSource(InstallerSettings.SourceLocation))
                {
                    // Restore original location when not persisting location.
                    _installerSettingsRepository.Instance.SourceLocation = existingLoc;
                }
            }

            // A null or empty name saves to the repository's default target; otherwise it saves to
            // the given file.
            if (string.IsNullOrEmpty(fileName))
            {
                _installerSettingsRepository.Save();
            }
            else
            {
                _installerSettingsRepository.Save(fileName);
            }
        }

        public bool PersistSourceLocation => _persistSource;

        /// <summary>
        /// Changes the working copy at once; the flags matter only at Save. Each call overwrites
        /// both flags, so a later call with force false cancels an earlier force.
        /// </summary>
        public void ChangeSourceLocation(string source, bool persist, bool force = false)
        {
            _installerSettings.SourceLocation = source;
            _persistSource = persist;
            _forcePersistSource = force;
        }

        public static string GetLogFilename(string postfix)
        {
            // Example: postfix "_ui" gives the temp folder joined with
            // "CD.Manager_<timestamp>_ui.log".
            return Path.Combine(Path.GetTempPath(), LogFileNamePrefix + postfix + ".log");
        }

        public static string GetExistingLogFileName(string fileName)
        {
            // Only joins the name with the temp folder; it does not check that the file exists.
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        public static void ReloadAppConfig()
        {
            ConfigMapper.RefreshConfiguration();
        }

        /// <summary>
        /// Logs the default source location first. Then it logs each public property of the working
        /// copy not marked JsonIgnore, then the destination folder of each package type.
        /// </summary>
        internal void LogSettings()
        {
            ManagerEventSource.Log.ConfigurationPrintSetting(nameof(OriginalSourceLocation), OriginalSourceLocation);

            foreach (var key in InstallerSettings.GetType().GetProperties())
            {
                var attributes = key.GetCustomAttributes(inherit: false).OfType<JsonIgnoreAttribute>();
                if (!attributes.Any())
                {
                    // A null property value is logged as null through the null-conditional
                    // ToString.
                    ManagerEventSource.Log.ConfigurationPrintSetting(key.Name, key.GetValue(InstallerSettings, null)?.ToString());
                }
            }

            // Every PackageType value except Prerequisite and Unsupported.
            var packageTypes = Enum.GetValues(typeof(PackageType))
                .OfType<PackageType>()
                .Except(new[] { PackageType.Prerequisite, PackageType.Unsupported });

            foreach (var p in packageTypes)
            {
                ManagerEventSource.Log.ConfigurationPrintSetting($"Folder for '{p}'", ModuleDeployment.GetDestinationLocation(p));
            }
        }

        /// <summary>
        /// Uses the deployment environment's original location, or the common data folder when it
        /// is empty, joined with the BrameNia folder name.
        /// </summary>
        private static string GetOriginalSourceLocation()
        {
            var siteLocation = DeploymentEnvironment.OriginalLocation;

            if (string.IsNullOrEmpty(siteLocation))
            {
                siteLocation = PlatformFoldersHelper.GetDataFolder(PlatformFolders.CommonDataFolder);
            }

            return Path.Combine(siteLocation, PlatformFoldersHelper.GetFolderName(PlatformFolders.BrameNia));
        }

        public static string GetIntegrationSettingFilename()
        {
            // The integration settings file sits directly in the common application data folder.
            return Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.CommonApplicationData), IntegrationSettingsFile);
        }
    }
}
