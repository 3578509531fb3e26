/*
 * Wraps one application package version for the manager UI by combining the candidate manifest,
 * the installed manifest and the installed-application record, and exposes packages, settings,
 * icon and terms streams from them. Package content is read from the zip that the package
 * repository returns for Id and Version. The installer UI comes from a Lazy factory: the package's
 * Content folder is extracted into a new temp subfolder, the manifest's installer library is
 * loaded from there, and the first type the factory accepts is instantiated. Configuration,
 * validation and action calls forward to that UI and fall back to empty or default results when it
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.IInstallUI;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Common.Repositories;

namespace Eldatix.CD.Manager.Applications
{
    public class ApplicationInfoProvider
    {
        /// <summary>
        /// Prefix for the zip entry lookup in GetContentPart, so a manifest URI such as /icon.png
        /// is matched against the entry content/icon.png, ignoring case.
        /// </summary>
        private const string Content = "content";

        private readonly IPackageRepository _packageRepository;
        private readonly IInstallUiFactory _installUiFactory;
        /// <summary>
        /// Extraction and assembly loading run on the first read of InstallUi, and the constructor
        /// already reads it through SetInstallationState; a null result is cached, and with Lazy's
        /// default mode an exception from extraction or loading is cached and rethrown on later
        /// reads.
        /// </summary>
        private readonly Lazy<ILatestInstallUi> _installUi;

        /// <summary>
        /// Chooses the localized disclaimer folder; it starts as the current UI culture and is
        /// replaced by SetCulture.
        /// </summary>
        private CultureInfo _currentCulture;
        private readonly ApplicationManifest _installedApplicationManifest;

        #region Disposing temp extracted files
        /// <summary>
        /// Each extraction gets a GUID-named child of this folder under the system temp path, and
        /// CleanupTempDirectory deletes the whole folder.
        /// </summary>
        private const string TempDirectory = "CDManagerApps";
        #endregion

        public ApplicationInfoProvider(string id, 
            Version version, 
            ApplicationManifest applicationManifest, 
            ApplicationManifest installedApplicationManifest,
            IPackageRepository packageRepository, 
            InstalledApplicationsRepository installedApplicationsRepository, 
            PackageState state,
            IInstallUiFactory installUiFactory)
        {
            Id = id;
            Version = version;
            PackageState = state;
            ApplicationManifest = applicationManifest;
            if (ApplicationManifest != null)
            {
                // This mutates the caller's manifest object so that it carries the package version
                // as a string.
                ApplicationManifest.VersionString = Version?.ToString();
            }

            _installedApplicationManifest = installedApplicationManifest;
            _packageRepository = packageRepository;
            _installUiFactory = installUiFactory;
            _currentCulture = CultureInfo.CurrentUICulture;
            _installUi = new Lazy<ILatestInstallUi>(CreateInstallUi);

            // The record is matched by its Name against the installed manifest's Id, not against
            // this provider's Id.
            InstalledApplication = installedApplicationsRepository.Get(x => x.Name == _installedApplicationManifest?.Id);
            if (InstalledApplication != null)
            {
                // Saved settings and discovery registrations are pushed into the installer UI,
                // which creates it if it does not exist yet.
                SetApplicationConfiguration(InstalledApplication.Settings);
                SetDiscoveryRegistrations(InstalledApplication.DiscoveryRegistrations);
                if (_installedApplicationManifest != null)
                {
                    _installedApplicationManifest.VersionString = InstalledApplication.Version;
                }
            }

            // The starting state depends only on whether an installed record was found.
            SetInstallationState(IsInstalled ? ApplicationInstallationState.Installed : ApplicationInstallationState.NotInstalled);
        }

        public ApplicationManifest ApplicationManifest { get; }

        public string Id { get;  }

        public Version Version { get; }

        public PackageState PackageState { get; }

        public ApplicationInstallationState InstallationState { get; private set; }

        public InstalledApplication InstalledApplication { get; }

        public bool IsInstalled => InstalledApplication != null;

        public Version InstalledVersion
        {
            get
            {
                // A missing or empty version string gives null, and a value such as "1.2.3" parses
                // to 1.2.3; the Version constructor throws on a malformed string.
                var versionString = InstalledApplication?.Version;
                if (!string.IsNullOrEmpty(versionString))
                {
                    return new Version(versionString);
                }

                return null;
            }
        }

        public ILatestInstallUi InstallUi => _installUi.Value;

        public PlatformValidationResult PlatformValidation => new PlatformValidationResult(ApplicationManifest);

        /// <summary>
        /// NotInstalled and Installed both clear the UI action, and any value not listed updates
        /// the state without touching the UI.
        /// </summary>
        public void SetInstallationState(ApplicationInstallationState installationState)
        {
            InstallationState = installationState;
            switch (InstallationState)
            {
                case ApplicationInstallationState.NotInstalled:
                    InstallUi?.SetInstallationAction(InstallationAction.None);
                    break;
                case ApplicationInstallationState.Installed:
                    InstallUi?.SetInstallationAction(InstallationAction.None);
                    break;
                case ApplicationInstallationState.ToBeInstalled:
                    InstallUi?.SetInstallationAction(InstallationAction.Install);
                    break;
                case ApplicationInstallationState.ToBeUpgraded:
                    InstallUi?.SetInstallationAction(InstallationAction.Upgrade);
                    break;
                case ApplicationInstallationState.ToBeRemoved:
                    InstallUi?.SetInstallationAction(InstallationAction.Uninstall);
                    break;
                case ApplicationInstallationState.ToBeModified:
                    InstallUi?.SetInstallationAction(InstallationAction.Modify);
                    break;
            }
        }

        #region ILatestInstallUi

        public async Task<ValidationResult> ValidateAsync()
        {          
            // Without an installer UI, validation reports a default ValidationResult.
            if (InstallUi != null)
            {
                return await InstallUi?.ValidateAsync();
            }

            return new ValidationResult();
        }

        public IEnumerable<Setting> GetApplicationConfiguration()
        {
            return InstallUi?.GetApplicationConfiguration() ?? Enumerable.Empty<Setting>();
        }

        public IEnumerable<Setting> GetDiscoveryRegistrations()
        {
            return InstallUi?.GetDiscoveryRegistrations() ?? Enumerable.Empty<Setting>();
        }

        public void SetApplicationConfiguration(IEnumerable<Setting> configurations)
        {
            InstallUi?.SetApplicationConfiguration(configurations);
        }

        public void SetDiscoveryRegistrations(IEnumerable<Setting> configurations)
        {
            InstallUi?.SetDiscoveryRegistrations(configurations);
        }

        private IEnumerable<string> GetScopeNamesToInstall()
        {
            // With no UI, or when the UI returns null, every scope of the active manifest counts
            // as selected.
            return InstallUi?.GetSelectedScopes() ?? GetScopes().Select(s => s.Name);
        }

        public IEnumerable<Package> GetSelectedPackages()
        {
            if (InstallationState == ApplicationInstallationState.ToBeRemoved)
            {
                return new List<Package>();
            }

            // Only packages from scopes whose names are selected are returned, and a manifest with
            // null scopes gives an empty array.
            return GetScopes()?.Where(i => GetScopeNamesToInstall().Contains(i.Name)).SelectMany(i => i.Packages) ??
                   new Package[0];
        }

        private IEnumerable<Scope> GetScopes()
        {
            // While Installed, the installed manifest's scopes are used, and every other state
            // uses the candidate manifest; a switch to ToBeUpgraded therefore changes which
            // packages are offered.
            return InstallationState == ApplicationInstallationState.Installed 
                ? _installedApplicationManifest?.Scopes 
                : ApplicationManifest?.Scopes;
        }

        public IEnumerable<Package> GetAllAvailablePackages()
        {
            return GetScopes()?.SelectMany(i => i.Packages) ??
                   new Package[0];
        }

        public IEnumerable<Package> GetInstalledPackages()
        {
            // Installed package records become Package objects built from their id and version,
            // and an empty array is returned when there is no record.
            return InstalledApplication?.InstalledPackages?
                       .Select(x => new Package(x.Id, x.Version)) ??
                   new Package[0];
        }

        public void SetCulture(CultureInfo culture)
        {
            _currentCulture = culture;
            InstallUi?.SetCulture(culture);
        }

        public Stream GetIconStream() => GetContentPart(ApplicationManifest?.Icon);

        /// <summary>
        /// A Disclaimer of /legal/terms.txt with culture de-DE is tried first as
        /// /legal/de-DE/terms.txt, then as the unlocalized path if that entry is absent.
        /// </summary>
        public Stream GetTermsAndConditionsStream()
        {
            if (!string.IsNullOrEmpty(ApplicationManifest?.Disclaimer))
            {
                var fileName = Path.GetFileName(ApplicationManifest.Disclaimer);
                return GetContentPart(ApplicationManifest.Disclaimer.Replace(fileName, $"{_currentCulture}/{fileName}")) ??
                       GetContentPart(ApplicationManifest.Disclaimer);
            }
           
            return null;
        }

        private ILatestInstallUi CreateInstallUi()
        {
            var installerAssembly = LoadAppAssembly(ApplicationManifest?.InstallerUiLibrary);
            // Only the first type the factory reports as an installer UI is used, and a missing
            // library or package gives no UI.
            var installUiType = installerAssembly?.GetTypes().FirstOrDefault(t => _installUiFactory.ImplementsIInstallUi(t));
            return installUiType != null ? CreateInstallUi(installUiType) : null;
        }

        private ILatestInstallUi CreateInstallUi(Type foundType)
        {
            try
            {
                return _installUiFactory.CreateUiInstance(foundType);
            }
            catch (Exception e)
            {
                // Factory failures are logged together with Id and turned into a null UI, so the
                // provider keeps working without one.
                ManagerEventSource.Log.CreateInstallUiFailed(Id, e.ToString());
                return null;
            }
        }

        /// <summary>
        /// The package is opened on each call, and the matching entry is copied into a MemoryStream
        /// that outlives the disposed package stream; the caller owns the returned stream.
        /// </summary>
        private Stream GetContentPart(string relativeUri)
        {
            if (!string.IsNullOrEmpty(relativeUri))
            {
                using (var packageStream = GetPackageStream())
                {
                    if (packageStream != null)
                    {
                        var zipArchive = new ZipArchive(packageStream);
                        var entry = zipArchive.Entries.FirstOrDefault(x => string.Equals(x.FullName, Content + relativeUri, StringComparison.InvariantCultureIgnoreCase));
                        if (entry != null)
                        {
                            using (var entryStream = entry.Open())
                            {
                                var ms = new MemoryStream();
                                entryStream.CopyTo(ms);
                                return ms;
                            }
                        }
                    }
                }
            }

            return null;
        }

        private Stream GetPackageStream()
        {
            // Returns null when the repository has no package for this Id and Version.
            return _packageRepository.Exists(Id, Version) ? _packageRepository.GetPackageStream(Id, Version) : null;
        }

        private static string GetTempDirectory()
        {
            return Path.Combine(Path.GetTempPath(), TempDirectory);
        }

        private Assembly LoadAppAssembly(string relativeUri)
        {
            if (!string.IsNullOrEmpty(relativeUri) && _packageRepository.Exists(Id, Version))
            {
                var directory = ExtractAppInstallerFiles();
                // Forward slashes become backslashes and leading backslashes are trimmed so
                // Path.Combine keeps the path relative: /lib/Installer.dll becomes
                // lib\Installer.dll under the extraction folder, whose root holds the Content
                // folder's files.
                return Assembly.LoadFrom(Path.Combine(directory, relativeUri.Replace('/', '\\').TrimStart('\\')));
            }

            return null;
        }

        private string ExtractAppInstallerFiles()
        {
            // Format "N" gives 32 hex digits with no dashes, and a new folder is made on every
            // call, so extractions never share files.
            var tempFolder = Path.Combine(GetTempDirectory(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);

            using (var packageStream = GetPackageStream())
            {
                // LoadAppAssembly has already checked Exists, so a package stream is expected
                // here.
                using (ZipArchive zipArchive = new ZipArchive(packageStream, ZipArchiveMode.Read))
                {
                    ExtractPackageContent(zipArchive, tempFolder);
                }
            }

            return tempFolder;
        }

        public void ExtractPackageContent(ZipArchive zipArchive, string destinationDir)
        {
            // A trailing separator is added so the prefix test cannot accept a sibling such as
            // C:\tmp\abc2 when the root is C:\tmp\abc.
            var destinationRoot = Path.GetFullPath(destinationDir);
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                destinationRoot += Path.DirectorySeparatorChar;
            }

            foreach (var entry in zipArchive.GetEntriesInDirectoryRecursive("Content"))
            {
                var relativePath = entry.GetFilePathRelativeToFolder("Content");
                // Percent escapes in entry names are decoded, for example %20 into a space, before
                // the path is resolved.
                var destination = Path.GetFullPath(Path.Combine(destinationDir, Uri.UnescapeDataString(relativePath)));
                // An entry whose path resolves outside the root, for example through .., stops the
                // extraction with InvalidDataException; files already written stay on disk.
                if (!destination.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException($"Package entry {entry.FullName} resolves to a path outside of {destinationDir}!");
                }

                try
                {
                    DirectoryHelper.EnsureDirectoryExists(Path.GetDirectoryName(destination), false);
                    // Existing files are overwritten, and any failure is rethrown wrapped with the
                    // destination path.
                    entry.ExtractToFile(destination, true);
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to extract app installer from nuget package to {destination}!", e);
                }
            }
        }

        /// <summary>
        /// This is static and clears the shared folder for every provider; errors are ignored.
        /// </summary>
        public static void CleanupTempDirectory()
        {
            try
            {
                var tempDir = GetTempDirectory();
                if (Directory.Exists(tempDir))
                {
                    DirectoryHelper.DeleteDirectory(tempDir);
                }
            }
            catch
            {
                // Intentionally ignored. A cleanup failure here just means that there will be
                // some temp folders left on the file system, and it should not disturb the user.
            }
        }

        #endregion

    }
}
