/*
 * Relaunches the manager either elevated or after a Windows reboot, and carries the installation
 * state across the restart in files inside a fresh timestamped temp folder.
 * GenerateRestartArguments writes the configuration, the application selection and the requested
 * resources there. It also builds the command line that points the new instance at that folder.
 * RestartElevatedIfNeeded hands those arguments to ManagerApplication.Restart. The reboot path
 * also saves prerequisites, writes a PowerShell script and a batch file, registers the batch under
 * RunOnce and forces a reboot. RequestWindowsRestart only sets a flag, which
 * RestartWindowsIfNeededAndContinueInstallation acts on later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Win32;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Repositories;

namespace Eldatix.CD.Manager.Helpers
{
	[Export]
	public class RestartManager
	{
		private readonly IInstaller _installer;
		private readonly GlobalConfiguration _globalConfiguration;
		/// <summary>
		/// Set to true only by RequestWindowsRestart; nothing in this class resets it.
		/// </summary>
		public bool WindowsRestartRequested { get; private set; }

		[ImportingConstructor]
		public RestartManager(IInstaller installer, GlobalConfiguration globalConfiguration)
		{
			_installer = installer;
			_globalConfiguration = globalConfiguration;
		}
		
		/// <summary>
		/// Static event, raised with a null sender just before a delayed reboot.
		/// RestartWindowsNowNoPrompt does not raise it.
		/// </summary>
		public static event EventHandler PromptBeforeRestart;

		/// <summary>
		/// Requiring that the current process is not already elevated keeps an elevated relaunch
		/// from asking to restart again.
		/// </summary>
		public bool IsElevationRequired => _installer.IsElevationRequired && !IsElevated();

		/// <summary>
		/// Returns true once the elevated relaunch has been handed off, and false when the current
		/// process may continue.
		/// </summary>
		public bool RestartElevatedIfNeeded(IApplicationSource applicationSource)
		{
			if (IsElevationRequired)
			{
				RestartArguments restartArguments = GenerateRestartArguments();
				
				ManagerEventSource.Log.RestartingElevated();
				ManagerApplication.Restart(restartArguments.Arguments.ToArray(), 77, true);

				return true;
			}

			return false;
		}

		/// <summary>
		/// The order matters: state files first, then the extracted script, the batch file, the
		/// RunOnce entry, and the reboot last. Each step relies on the files written before it.
		/// </summary>
		public void RestartWindowsAndContinueInstallation()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			RestartArguments restartArguments = GenerateWindowsRestartArguments();
			const bool elevate = true;
			string path = DirectoryHelper.GetShortPath(entryAssembly.Location);
			// Each argument is put in escaped double quotes for the single-quoted -argumentList. For
			// example, C:\T becomes \"C:\T\".
			string args = string.Join(" ", restartArguments.Arguments.Select(x => "\\\"" + x + "\\\""));

			string powerShellScript = Path.Combine(restartArguments.TemporaryDataFolder, "StartProcess.ps1");

			// pushd makes the temp folder current so the relative .\StartProcess.ps1 resolves, and
			// popd restores the previous directory. The result looks like: pushd "<temp>" /
			// powershell ... .\StartProcess.ps1 -filePath '<exe>' -argumentList '<args>' -Verb
			// RunAs / popd.
			string script = "pushd \""+ DirectoryHelper.GetShortPath(Path.GetDirectoryName(powerShellScript)) +"\""+Environment.NewLine;
			script += "powershell -noprofile -executionpolicy bypass .\\" + Path.GetFileName(powerShellScript) + " -filePath '" + path + "' -argumentList '" + args + "'";
	
			// elevate is a constant true, so "-Verb RunAs" and the line break before popd are
			// always written.
			if (elevate)
				script += " -Verb RunAs"+ Environment.NewLine;
			script += "popd";

			CreateStartProcessScriptFile(powerShellScript);

			string batFilename = Path.Combine(restartArguments.TemporaryDataFolder, "startmanager.bat");
			File.WriteAllText(batFilename, script);

			ManagerEventSource.Log.RegisterAppToBeLaunchedAfterWindowsRestart(script);

			// The value is named after the entry assembly, so registering again replaces the
			// earlier entry instead of adding another.
			RegisterAppStartupAfterWindowsRestart(entryAssembly.GetName().Name, batFilename);

			RestartWindows(5); // If this line is executed an installation is basically impossible to rollback!
		}

		/// <remarks>Restart is executed directly, because the Manager won't regain focus while in background when relaunched by Windows.</remarks>
		public void RestartWindowsIfNeededAndContinueInstallation()
		{
			if (WindowsRestartRequested)
			{
				RestartWindowsAndContinueInstallation();
			}
		}

		/// <summary>
		/// Defers the reboot. The installation can finish its current work before
		/// RestartWindowsIfNeededAndContinueInstallation is called.
		/// </summary>
		public void RequestWindowsRestart()
		{
			WindowsRestartRequested = true;
		}

		/// <summary>
		/// Reboots with no delay and no PromptBeforeRestart, and exits this process at once.
		/// </summary>
		public void RestartWindowsNowNoPrompt()
		{
			RestartWindowsNoPrompt(0);
		}

		/// <summary>
		/// In repair mode the sources come from the repair download folder instead of the
		/// configured source location.
		/// </summary>
		private string GetSourceLocation()
		{
			if (_installer.IsRepairMode)
			{
				return PlatformFoldersHelper.GetDataFolder(PlatformFolders.RepairDownloadLocation);
			}

			return _globalConfiguration.InstallerSettings.SourceLocation;
		}

		private RestartArguments GenerateRestartArguments()
		{
			string temporaryDataFolder = GetTempDirectory();

			// Save global configuration
			string originalSourceLocation = _globalConfiguration.InstallerSettings.SourceLocation;
			bool originalPersistSourceLocationState = _globalConfiguration.PersistSourceLocation;
			_globalConfiguration.ChangeSourceLocation(GetSourceLocation(), true, false);
			_globalConfiguration.Save(Path.Combine(temporaryDataFolder, "Installer.state"));
			_globalConfiguration.ChangeSourceLocation(originalSourceLocation, originalPersistSourceLocationState, false);

			// Save application selection
			var restartManagerStateRepository = new RestartManagerStateRepository(temporaryDataFolder);
			// The service password and the repair flag travel in the state repository with the
			// selected applications, stored in the same temp folder.
			restartManagerStateRepository.Instance.WindowsServicePassword = _globalConfiguration.InstallerSettings.Password;
			restartManagerStateRepository.Instance.IsRepair = _installer.IsRepairMode;
			restartManagerStateRepository.Add(_installer.ApplicationSource.Applications);

			restartManagerStateRepository.Save();

			// Save required resources
			List<Deployment.Contract.Module.Resource> requestedResources = _installer.InstallationPlanner.ResourcePlannerResult.GetRequested().ToList();
			JsonRepository<Deployment.Contract.Module.Resource> installedResourcesRepository = new InstalledResourcesRepository();
			foreach (var resource in requestedResources)
				installedResourcesRepository.Add(resource);
			installedResourcesRepository.Save(Path.Combine(temporaryDataFolder, "Resources.state"));

			// Produces, for example, [<NoSelfUpdate option>, <RunFrom option>, <temp folder>],
			// plus the StartClient option when the client is to be started afterwards.
			var restartArguments = new List<string>();
			restartArguments.AddRange(new[]
			{
				ManagerApplication.GetCmdLineOptionName(opt => opt.NoSelfUpdate),
				ManagerApplication.GetCmdLineOptionName(opt => opt.RunFrom),
				temporaryDataFolder
			});

			if (_installer.Options.StartClient)
			{
				restartArguments.Add(ManagerApplication.GetCmdLineOptionName(opt => opt.StartClient));
			}

			return new RestartArguments
			{
				Arguments = restartArguments,
				TemporaryDataFolder = temporaryDataFolder
			};
		}

		/// <summary>
		/// Builds on GenerateRestartArguments, so prerequisites are saved into the same temp
		/// folder. The continuation option tells the relaunched manager that it is resuming after a
		/// reboot.
		/// </summary>
		private RestartArguments GenerateWindowsRestartArguments()
		{
			RestartArguments restartArguments = GenerateRestartArguments();
			PrerequisitePackageRepository prerequisiteRepository = new PrerequisitePackageRepository(restartArguments.TemporaryDataFolder);
			
			foreach (var prerequisite in _installer.PrerequisiteInstaller.PrerequisitesList)
				prerequisiteRepository.Add(prerequisite);
			prerequisiteRepository.Save();

			restartArguments.Arguments.Add(ManagerApplication.GetCmdLineOptionName(p => p.InstallationContinuesAfterWindowsRestart));

			return restartArguments;
		}

		private static bool IsElevated()
		{
			return Process.GetCurrentProcess().GetElevationStatus() == ElevationStatus.Elevated;
		}

		/// <summary>
		/// The folder name is the local time to the millisecond, 17 digits in the form
		/// yyyyMMddHHmmssfff, placed under the short form of the user temp path. Two calls in the
		/// same millisecond get the same folder.
		/// </summary>
		private string GetTempDirectory()
		{
			string current = DateTime.Now.ToString("yyyyMMddHHmmssfff");

			var path = Path.Combine(DirectoryHelper.GetShortPath(Path.GetTempPath()), current);

			DirectoryHelper.EnsureDirectoryExists(path, true);

			return path;
		}

		private class RestartArguments
		{
			public List<string> Arguments { get; set; }
			public string TemporaryDataFolder { get; set; }
		}

		/// <summary>
		/// RunOnce under HKLM runs the command once at a later logon and is then cleared by
		/// Windows. Writing there needs administrative rights. A null key is reported as
		/// RestartWindowsException.
		/// </summary>
		private static void RegisterAppStartupAfterWindowsRestart(string appName, string commandLine)
		{
			var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
			var runKey = Registry.LocalMachine.CreateSubKey(keyPath);
			if (runKey == null)
			{
				throw new RestartWindowsException($@"Failed to register {commandLine} for startup after Windows restart");
			}

			using (runKey)
			{
				runKey.SetValue(appName, commandLine);
			}
		}

		private static void RestartWindows(int secondsToWaitBeforeRestart)
		{
			PromptBeforeRestart?.Invoke(null, EventArgs.Empty);

			RestartWindowsNoPrompt(secondsToWaitBeforeRestart);
		}

		/// <summary>
		/// shutdown -f closes applications without asking, -r reboots, and -t sets the delay in
		/// seconds. The manager exits with code 0 right after starting the command, without waiting
		/// for it.
		/// </summary>
		private static void RestartWindowsNoPrompt(int secondsToWaitBeforeRestart)
		{
			var psi = new ProcessStartInfo
			{
				FileName = "cmd",
				WindowStyle = ProcessWindowStyle.Hidden,
				Arguments = string.Format("/C shutdown -f -r -t {0}", secondsToWaitBeforeRestart)
			};
			Process.Start(psi);
			Environment.Exit(0);
		}

		/// <summary>
		/// Takes the first embedded resource whose name ends with StartProcess.ps1 and copies it
		/// byte for byte to the file. It throws ArgumentException if no such resource exists.
		/// </summary>
		private static void CreateStartProcessScriptFile(string filename)
		{
			string resName = "StartProcess.ps1";

			var assembly = typeof(RestartManager).Assembly;
			var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(resName));
			if (resourceName == null)
			{
				throw new ArgumentException($"Resource {resName} not found!");
			}

			using (var stream = assembly.GetManifestResourceStream(resourceName))
			{
				using (var outStream = File.OpenWrite(filename))
				{
					stream.CopyTo(outStream);
				}
			}
		}
	}
}
