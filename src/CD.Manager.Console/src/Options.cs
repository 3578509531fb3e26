/*
 * Defines this console tool's command-line switches for the CommandLine parser. Each property's
 * Option attribute names its switch, and most also carry a longer Description, some with markdown
 * exit-code tables or JSON examples. Members marked override are declared in CommonOptions and get
 * this tool's attributes here; the rest exist only in this class. Boolean switches default to
 * false and string options to null when they are not given.
 */
using System.ComponentModel;
using CommandLine;

namespace Eldatix.CD.Manager.Console
{
    [Description("Installs packages from specified local repository to target location")]
    class Options : CommonOptions
    {


        [Description("Suppresses checking of available updates for this tool.")]
        [Option("noselfupdate", Required = false, HelpText = "Suppresses checking of available updates for this tool.")]
        public override bool NoSelfUpdate { get; set; }

        /// <summary>
        /// Both the Description and the HelpText cover the case where the tool has updated itself;
        /// only the Description marks this switch as internal.
        /// </summary>
        [Description("Do not automatically start newer version this tool when self-updated. If tool is self-updated, old version is closed but newer version is not started. For internal use only.")]
        [Option("noselfupdaterestart", Required = false, HelpText = "Do not automatically start newer version this tool when self-updated.")]
        public override bool NoRestartAfterSelfUpdate { get; set; }

        [Description("Specifies that the installation continues after Windows restart. For internal use only.")]
        [Option("continueafterwinrestart", Required = false, HelpText = "Specifies that the installation continues after Windows restart")]
        public override bool InstallationContinuesAfterWindowsRestart { get; set; }
        /// <summary>
        /// Holds a folder path, or null when the switch is absent.
        /// </summary>
        [Description("Run the installation using configuration in specified folder. For internal use only.")]
        [Option("run", Required = false, HelpText = "Run the installation using configuration in specified folder.")]
        public override string RunFrom { get; set; }


        /// <summary>
        /// The exit codes 0, 1 and 2 appear only in this description text. The indentation before
        /// the closing quote is also part of the string.
        /// </summary>
        [Description(
            @"Checks whether there are any updates for installed applications.

| exit code | meaning | 
|:---|:---| 
| 0 | No updates available. | 
| 1 | Updates available and it is necessary to install it (client only installation). | 
| 2 | Updates available and it is not necessary to install it (stadalone installation). | 
        ")]
        [Option("checkforupdates", Required = false, HelpText = "Check for available updates (return 1 or 2 if there are some, return 0 if not).")]
        public bool CheckForUpdates { get; set; }

        /// <summary>
        /// The verbatim string keeps the table rows and their line breaks exactly as written.
        /// </summary>
        [Description(
            @"Downloads updates for installed applications.

| exit code | meaning | 
|:---|:---| 
| 0 | Updates downloaded. | 
| 1000 | Updates failed to be downloaded. |")]
        [Option("downloadupdates", Required = false, HelpText = "Download updates of installed applications.")]
        public bool DownloadUpdates { get; set; }

        [Description("Forces package download from configured installation source.")]
        [Option("forcepackagedownload", Required = false, HelpText = "Forces package download from configured installation source.")]
        public override bool ForcePackageDownload { get; set; }

        /// <summary>
        /// This option has only HelpText and no Description. Nothing in this class checks that it
        /// is used together with checkforupdates.
        /// </summary>
        [Option("checkelevation", Required = false, HelpText = "Checks whether the elevation is required to install updates. Can be specified only with -checkforupdates.")]
        public bool WithElevationCheck { get; set; }

        [Description("Install all available updates.")]
        [Option("autoupdate", Required = false, HelpText = "Install all available updates.")]
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// Holds the application name as typed, or null when uninstall is not requested.
        /// </summary>
        [Description("Uninstall the specified application.")]
        [Option("uninstall", Required = false, HelpText = "Uninstall the specified application.")]
        public string ApplicationToUninstall { get; set; }

        /// <summary>
        /// Holds the application name as typed, or null when install is not requested.
        /// </summary>
        [Description("Install the specified application.")]
        [Option("install", Required = false, HelpText = "Install the specified application.")]
        public string ApplicationToInstall { get; set; }

        /// <summary>
        /// Holds the application name as typed, or null when update is not requested.
        /// </summary>
        [Description("Update the specified application.")]
        [Option("update", Required = false, HelpText = "Update the specified application.")]
        public string ApplicationToUpgrade { get; set; }
        
        /// <summary>
        /// A plain switch with no argument; it defaults to false.
        /// </summary>
        [Description("Uninstall all applications.")]
        [Option("clear", Required = false, HelpText = "Uninstall all applications.")]
        public bool UninstallAll { get; set; }


        [Description(@"Specifies that repair (reinstallation of all installed applications) will be performed.")]
        [Option("repair", Required = false, HelpText = "Specifies that repair (reinstallation of all installed applications) will be performed.")]
        public bool IsRepairMode { get; set; }
        
        [Description("Specifies log filename.")]
        [Option("logfilename", Required = false, HelpText = "Specifies log filename.")]
        public override string LogFileName { get; set; }
        /// <summary>
        /// Unlike most options here, this one is not an override of CommonOptions.
        /// </summary>
        [Description("Determines whether the installation should be performed in server mode.")]
        [Option("servermode", Required = false, HelpText = "Determines whether the installation should be performed in server mode.")]
        public bool ServerMode { get; set; }
        [Description("Starts the client after the installation is done.")]
        [Option("startclient", Required = false, HelpText = "Starts the client after the installation is done.")]
        public override bool StartClient { get; set; }

        /// <summary>
        /// Inside the verbatim string, doubled quotes become single quote characters, so the
        /// example reads as valid JSON. The backslash in the path stays a literal backslash.
        /// </summary>
        [Description(@"Full path to the directory where 'Setup.state' JSON file resides. 
This file contains initial configuration for CD Manager (typically used to setup this tool during its first start after installation). 
Setup.state example: 
```json
{
  ""Revision"": 1,
  ""Data"": [
    {
      ""SourceLocation"":  ""source\packages""
    }
  ]
}
```
")]
        [Option("installerdir", Required = false, HelpText = "Full path to the directory where 'Setup.state' initialization JSON file resides.")]
        public override string InstallerDir { get; set; }
        /// <summary>
        /// Both examples use the same top-level names, Settings and DiscoveryRegistrations, as the
        /// properties of InstallerSettings.
        /// </summary>
        [Description(@"Full path to the JSON file containing additional application configuration. This file contains additional configuration when installing new application. 
example for Adveon client-only installation: 
```json
{
  ""Settings"": [
    {
      ""Key"": ""SelectedScope"",
      ""Value"": ""ClientOnly""
    }
  ],
  ""DiscoveryRegistrations"": [
    {
      ""Key"": ""ServerAddress"",
      ""Value"": ""http://appserver.example:51152""
    }
  ]
}
```

example for Adveon server installation: 
```json
{
  ""Settings"": [
    {
      ""Key"": ""SelectedScope"",
      ""Value"": ""Full""
    },
    {
      ""Key"": ""AdditionalClient"",
      ""Value"": ""True""
    }
  ],
  ""DiscoveryRegistrations"": []
}
```
")]
        [Option("appsettings", Required = false, HelpText = "Full path to the JSON file containing additional application configuration.")]
        public string ApplicationSettings { get; set; }

        /// <summary>
        /// The value is a culture name string such as en-US; it is null when not given.
        /// </summary>
        [Description("Specifies UI language (f.e. 'en-US')")]
        [Option("lang", Required = false, HelpText = "Specifies UI language (f.e. 'en-US')")]
        public override string Language { get; set; }
    }
}
