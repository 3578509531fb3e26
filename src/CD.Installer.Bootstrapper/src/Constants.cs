/*
 * Holds the shared string keys for Burn engine variables, manifest element and attribute names,
 * and command-line arguments. It also holds the upgrade codes and display names of earlier related
 * MSI packages and bundles, grouped into two lookup tables keyed by upgrade code, plus the lowest
 * version from which an upgrade is supported.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.CD.Installer.Bootstrapper
{
    public static class Constants
    {
        public const string AppManagerName = "Application Manager";

        // XML elements and attributes used in BootstrapperApplicationData.xml
        public const string BundleXmlPropsElement = "WixBundleProperties";
        /// <summary>
        /// Bootstrapper.ApplicationData expects this as the manifest's root element name, within
        /// the bundle data namespace.
        /// </summary>
        public const string BundleXmlDataElement = "BootstrapperApplicationData";
        public const string BundleXmlIdAttribute = "Id";

        public const string UpgradeSupportedKey = "UpgradeSupported";
        public const string UpgradeEnabledKey = "UpgradeEnabled";

        public const string varCurrentBundleVersion = "CurrentBundleVersion";
        /// <summary>
        /// Engine variable that Bootstrapper.Run fills with the bundle Id read from the manifest.
        /// </summary>
        public const string BundleIdPropName = "BUNDLEPRODUCTCODE";

        public const string varRegBrandName = "REGBRANDNAME";
        public const string varBrandName = "BRANDNAME";
        public const string varBrandedAppName = "BRANDEDAPPNAME";
        public const string varPublisherName =  "PUBLISHERARP";
        public const string varIconPath = "ICONPATHARP";
        public const string varManagerShortcutName = "MANAGERSHORTCUTNAME";
        /// <summary>
        /// Engine variable for the install folder; Run checks whether that folder exists and
        /// otherwise falls back to a default under CommonApplicationData.
        /// </summary>
        public const string varInstallFolder = "InstallFolder";
        public const string varShortcutFolder = "SHORTCUTFOLDERNAME";
        public const string varShortcutIconPath = "SHORTCUTICONPATH";
        public const string varBrandAppFamlilyName = "BRANDAPPFAMLILYNAME";
        public const string varSourceLocation = "SOURCELOCATION";
        public const string ManagerGuiRelativePath = @"Source\Manager\CD.Manager.Gui.exe";
        public const string ManagerConsoleRelativePath = @"Source\Manager\CD.Manager.Console.exe";

        public const string VarInstallerVersion = "WixBundleVersion";
        public const string VarUnsupportedVersionInstalled = "UnsupportedVersionInstalled";
        /// <summary>
        /// Engine variable holding the bundle's execution directory with any trailing backslash
        /// removed; it is the base for the state file and for relative source paths.
        /// </summary>
        public const string VarBundleDir = "BundleDirectory";
        public const string VarBundleProcessDir = "WixBundleSourceProcessFolder";
        public const string VarBundleOriginalSourceDir = "WixBundleOriginalSourceFolder";

        /// <summary>
        /// Command-line argument names, each written with its leading double dash.
        /// </summary>
        public const string InstallerDirArg = "--installerdir";
        public const string DispLanguageArg = "--lang";

        public const string OldPrereqBundleUpgradeCode = "B38BD010-6572-4AD5-91E0-B6C223A17504";
        public const string OldPrereqBundleProductName = "Adveon 1.6 - prerequisites bundle";
        public const string OldPrereqMsiUpgradeCode = "31874FFD-5108-4F70-BC6F-8745B6173ADF";
        public const string OldPrereqMsiProductName = "Adveon 1.6 - CD host installer";
        
        public const string ManagerBundleUpgradeCode = "18367735-A00D-4695-9356-42492DD87F9E";
        public const string ManagerBundleProductName = "Adveon Application Manager - bundle";
        public const string ManagerMsiUpgradeCode = "77EA12D8-501E-4191-942D-CA905124F6FB";
        public const string ManagerMsiProductName = "Adveon Application Manager - installer";

        /// <summary>
        /// Parsed once when the type is initialised; Version compares by major, minor, build and
        /// revision, in that order.
        /// </summary>
        public static readonly Version LowestVersionUpgradeSupported = new Version("1.0.0.475");

        /// <summary>
        /// Keyed by upgrade code with the display name as value; a repeated key would throw while
        /// the type is initialised.
        /// </summary>
        public static readonly Dictionary<string, string> AdveonProducts = new Dictionary<string, string>
        {
            {OldPrereqMsiUpgradeCode, OldPrereqMsiProductName},
            {ManagerMsiUpgradeCode, ManagerMsiProductName}
        };

        public static readonly Dictionary<string, string> AdveonBundles = new Dictionary<string, string>
        {
            {OldPrereqBundleUpgradeCode, OldPrereqBundleProductName},
            {ManagerBundleUpgradeCode, ManagerBundleProductName}
        };
    }
}
