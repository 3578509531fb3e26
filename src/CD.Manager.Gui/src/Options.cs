/*
 * Command-line switches for the GUI, parsed with CommandLineParser in App.OnStartUp and passed to
 * ManagerApplication.Initialize. Each property maps one lowercase switch to a flag or a value.
 * Description holds the longer help text and Option holds the short help. Most members override
 * CommonOptions, while AutoUpdate and ForceAutoUpdate exist only here.
 */
using System.ComponentModel;
using CommandLine;

namespace Eldatix.CD.Manager.Gui
{
	class Options : CommonOptions
	{
		[Description("Suppresses checking of available updates for this tool.")]
		[Option("noselfupdate", HelpText = "Suppresses checking of available updates for this tool.", Required = false)]
		public override bool NoSelfUpdate { get; set; }

		[Description(
			"Do not automatically start newer version this tool when self-updated. " +
			"If tool is self-updated, old version is closed but newer version is not started. " +
			"For internal use only.")]
		[Option("noselfupdaterestart", HelpText = "Do not automatically start newer version this tool when self-updated.", Required = false)]
		public override bool NoRestartAfterSelfUpdate { get; set; }

		/// <summary>
		/// Passed together with the run folder to the main window's continuation.
		/// </summary>
		[Description("Specifies that the installation continues after Windows restart. For internal use only.")]
		[Option("continueafterwinrestart", HelpText = "Specifies that the installation continues after Windows restart", Required = false)]
		public override bool InstallationContinuesAfterWindowsRestart { get; set; }

		/// <summary>
		/// If only the client is installed, this selects the simple auto-update window; if the
		/// server is installed, the regular UI is shown instead.
		/// </summary>
		[Description("Install all available updates.")]
		[Option("autoupdate", HelpText = "Install all available updates.", Required = false)]
		public bool AutoUpdate { get; set; }

		/// <summary>
		/// Selects the simple auto-update window whatever components are installed.
		/// </summary>
		[Description("Forces automatic installation of all available updates.")]
		[Option("forceautoupdate", HelpText = "Forces automatic installation of all available updates.", Required = false)]
		public bool ForceAutoUpdate { get; set; }


		/// <summary>
		/// Takes effect only in the simple auto-update path; the other paths always force download
		/// from the installation source.
		/// </summary>
		[Description("Forces package download before installation of all available updates.")]
		[Option("forcepackagedownload", HelpText = "Forces package download before installation of all available updates.", Required = false)]
		public override bool ForcePackageDownload { get; set; }

		/// <summary>
		/// Saved installer state folder; App strips surrounding quotes and shuts down if the folder
		/// is empty or does not exist.
		/// </summary>
		[Description("Run the installation using configuration in specified folder. For internal use only.")]
		[Option("run", HelpText = "Run the installation using configuration in specified folder.", Required = false)]
		public override string RunFrom { get; set; }

		/// <summary>
		/// Copied into the installer options before the startup mode is chosen.
		/// </summary>
		[Description("Starts the client after the installation is done.")]
		[Option("startclient", HelpText = "Starts the client after the installation is done.", Required = false)]
		public override bool StartClient { get; set; }


		[Description("Specifies log filename.")]
		[Option("logfilename", HelpText = "Specifies log filename.", Required = false)]
		public override string LogFileName { get; set; }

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
		[Option("installerdir", HelpText = "Full path to the directory where 'Setup.state' initialization JSON file resides.", Required = false)]
		public override string InstallerDir { get; set; }

		[Description("Specifies UI language (f.e. 'en-US')")]
		[Option("lang", HelpText = "Specifies UI language (f.e. 'en-US')", Required = false)]
		public override string Language { get; set; }
	}
}
