/*
 * Exposes deployment metadata from two sources. One is the values of a versioned BrameNia registry
 * key under HKLM. The other is the JSON state files in a Packages folder beneath the InstallRoot
 * value found there. Each source is read lazily on first use and then cached for the life of the
 * process, so later changes to the registry or files are not seen. The installer version is read
 * from uninstall entries on every access instead, and CompareVersion is a standalone helper for
 * ordering version strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;

namespace Eldatix.CD.Deployment.Metadata
{
    public static class DeploymentEnvironment
    {
        /// <summary>
        /// Resolves to InstallRoot plus "Packages". When the registry has no InstallRoot value this
        /// is just the relative "Packages", which then resolves against the process's current
        /// directory.
        /// </summary>
        public static readonly string PathToStateFiles;

        private const string WixInstallerUpgradeCode = "18367735-A00D-4695-9356-42492DD87F9E";

        private static readonly string InstallerSettingsStateFile;
        private static readonly string InstalledApplicationsStateFile;

        private const string CurrentMitedorVersion = "1.0";
        /// <summary>
        /// Every value under the found registry key, keyed by value name. It is filled on first
        /// access by any of the four string properties below, or earlier by the static constructor
        /// through InstallRoot.
        /// </summary>
        private static readonly Lazy<Dictionary<string, object>> MitedorDigitalRegistryRecords;
        /// <summary>
        /// Entries from Applications.state; a missing file yields an empty list.
        /// </summary>
        private static readonly Lazy<List<InstalledApplication>> ApplicationStateRecords;
        private static readonly Lazy<JsonRepositorySingle<InstallerSettings>> InstallerSettingsRepository;

        static DeploymentEnvironment()
        {
            // These Lazy instances must exist before PathToStateFiles is computed below, because
            // reading InstallRoot forces MitedorDigitalRegistryRecords.Value. The lambdas read the
            // state file fields only when first evaluated, after those fields are assigned.
            MitedorDigitalRegistryRecords = new Lazy<Dictionary<string, object>>(GetCaldatraDigitalRegistryRecords);
            ApplicationStateRecords = new Lazy<List<InstalledApplication>>(() =>
            {
                var repository = new JsonRepository<InstalledApplication>(InstalledApplicationsStateFile);
                return repository.GetAll().ToList();
            });
            InstallerSettingsRepository = new Lazy<JsonRepositorySingle<InstallerSettings>>(() =>
            {
                return new JsonRepositorySingle<InstallerSettings>(InstallerSettingsStateFile);
            });

            PathToStateFiles = Path.Combine(InstallRoot ?? string.Empty, "Packages");
            InstallerSettingsStateFile = Path.Combine(PathToStateFiles, "Installer.state");
            InstalledApplicationsStateFile = Path.Combine(PathToStateFiles, "Applications.state");
        }

        private static Dictionary<string, object> GetCaldatraDigitalRegistryRecords()
        {
            var records = new Dictionary<string, object>();

            // If no key is found in either registry view the dictionary stays empty, so every
            // registry property below returns an empty string.
            using (var regSubKey = GetMitedorDigitalSubKey(false, CurrentMitedorVersion, true))
            {
                if (regSubKey != null)
                    foreach (var valueName in regSubKey.GetValueNames())
                    {
                        var value = regSubKey.GetValue(valueName);
                        // The dictionary uses ordinal, case-sensitive keys, so the properties
                        // below only find values named with exactly their casing, such as
                        // "InstallRoot".
                        records.Add(valueName, value);
                    }
            }

            return records;
        }

        /// <summary>
        /// Search order: the 64-bit view first, then the other view once. In each view the
        /// versioned subkey is tried, and failing that the last name returned by GetSubKeyNames
        /// under BrameNia. The caller must dispose the returned key.
        /// </summary>
        private static RegistryKey GetMitedorDigitalSubKey(bool prefer32Bit = false,
            string mitedorDigitalVersion = "1.0", bool continueSearchForOtherProcessorArchitectureKeys = true)
        {
            using (var regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                prefer32Bit ? RegistryView.Registry32 : RegistryView.Registry64))
            {
                if (regKey != null)
                {
                    var targetKey = regKey.OpenSubKey($@"SOFTWARE\BrameNia\{mitedorDigitalVersion}", false);
                    if (targetKey != null)
                        return targetKey;

                    using (var setupKey = regKey.OpenSubKey(@"SOFTWARE\BrameNia", false))
                    {
                        if (setupKey != null)
                        {
                            var subKeyNames = setupKey.GetSubKeyNames();
                            if (subKeyNames.Length > 0)
                            {
                                var lastKeyName = subKeyNames[subKeyNames.Length - 1];
                                var lastKey = setupKey.OpenSubKey(lastKeyName);
                                return lastKey;
                            }
                        }
                    }
                }
            }

            // The recursive call passes false, so at most two views are searched: 64-bit then
            // 32-bit with the default arguments.
            if (!continueSearchForOtherProcessorArchitectureKeys)
                return null;
            return GetMitedorDigitalSubKey(!prefer32Bit, mitedorDigitalVersion, false);
        }

        /// <summary>
        /// Obtain the Installer version, which is the version number of the installed products.
        /// If there is no installer version, then this value will be null.
        /// </summary>
        public static string InstallerVersion
        {
            get
            {
                // Not cached: each read scans the 32-bit uninstall registry view again.
                return InstalledProducts.GetProductVersion(WixInstallerUpgradeCode);
            }
        }

        public static string OriginalLocation
        {
            get
            {
                // A missing value gives an empty string, never null; a present value is converted
                // with ToString.
                if (!MitedorDigitalRegistryRecords.Value.ContainsKey("OriginalLocation"))
                    return string.Empty;
                return MitedorDigitalRegistryRecords.Value["OriginalLocation"].ToString();
            }
        }

        public static string SourceLocation
        {
            get
            {
                if (!MitedorDigitalRegistryRecords.Value.ContainsKey("SourceLocation"))
                    return string.Empty;
                return MitedorDigitalRegistryRecords.Value["SourceLocation"].ToString();
            }
        }

        public static string InstallRoot
        {
            get
            {
                if (!MitedorDigitalRegistryRecords.Value.ContainsKey("InstallRoot"))
                    return string.Empty;
                return MitedorDigitalRegistryRecords.Value["InstallRoot"].ToString();
            }
        }

        public static string Brand
        {
            get
            {
                if (!MitedorDigitalRegistryRecords.Value.ContainsKey("Brand"))
                    return string.Empty;
                return MitedorDigitalRegistryRecords.Value["Brand"].ToString();
            }
        }

        public static string VersionFor(string application)
        {
            // Name comparison is ordinal and case-sensitive, and the first matching entry wins; an
            // unknown application gives an empty string.
            var state = ApplicationStateRecords.Value.FirstOrDefault(e => e.Name == application);

            if (state == null)
                return string.Empty;
            return state.Version;
        }

        /// <summary>
        /// When Installer.state is missing or holds no entry, these read a default-constructed
        /// InstallerSettings that exists only in memory.
        /// </summary>
        public static string Language => InstallerSettingsRepository.Value.Instance.Language;

        public static bool IsServerMode => InstallerSettingsRepository.Value.Instance.IsServerMode;
        
        public static bool IsServerInstalled => InstallerSettingsRepository.Value.Instance.IsServerInstalled;
        
        public static bool IsClientInstalled => InstallerSettingsRepository.Value.Instance.IsClientInstalled;
        
        public static bool? AutomaticStart => InstallerSettingsRepository.Value.Instance.AutomaticStart;

        public static int CompareVersion(string version1, string version2)
        {
            try
            {
                Version v1, v2;
                // Two parseable versions compare numerically, so "1.10" against "1.9" gives 1,
                // whereas the text fallback would put "1.10" first. A single-component string such
                // as "2" fails Version.TryParse, so any pair containing one falls back to
                // case-insensitive text comparison.
                if (Version.TryParse(version1, out v1) && Version.TryParse(version2, out v2))
                    return v1.CompareTo(v2);
                else
                    return string.Compare(version1, version2, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception)
            {
                // Any exception is reported as -1, the same as version1 sorting first.
                return -1;
            }
        }
    }
}
