/*
 * Stops and starts the platform's host and client processes around an installation. ShutDownHosts
 * first stops the host Windows service through the ServiceController built in the constructor. It
 * then kills the client, admin client and host processes by name, and kills by the common
 * application data folder. StartHost either starts that service or launches the host executable
 * directly and unelevated, depending on what the installation planner will deploy.
 * RequiresElevation checks whether any of the three processes is running elevated.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Extensions;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.SystemTools;

namespace Eldatix.CD.Manager.Helpers
{
	internal class ProcessesController
	{
		/// <summary>
		/// These names serve two purposes: they match running processes, and with ".exe" appended
		/// they form the executable file names launched from the Hosts and Client folders.
		/// </summary>
		private const string HostProcessName = "Eldatix.CD.Host.Desktop";
		private const string ClientProcessName = "AP.Presentation.Application";
		private const string AdminClientProcessName = "AP.Admin.Client";

		/// <summary>
		/// Created once in the constructor from the same configuration and installer, so callers
		/// share one instance with this controller.
		/// </summary>
		public ServiceController ServiceController
		{
			get;
		}

		private readonly List<int> _processesToKill = new List<int>();

		private readonly List<string> _killedProcesses = new List<string>();

		private readonly GlobalConfiguration _globalConfiguration;
		private readonly IInstaller _installer;

		public ProcessesController(GlobalConfiguration globalConfiguration, IInstaller installer)
		{
			_globalConfiguration = globalConfiguration;
			_installer = installer;
			ServiceController = new ServiceController(_globalConfiguration, _installer);
		}

		/// <summary>
		/// Returns true only if every kill step reports success.
		/// </summary>
		public bool ShutDownHosts()
		{
			// TryStop logs and rethrows any failure, so an exception here aborts the shutdown
			// before any process is killed.
			ServiceController.TryStop();

			// Each kill call sits on the left of "&& ready", so it runs even after an earlier step
			// failed. For example, if the client kill returns false, the admin client and host
			// kills are still attempted, and the result is false.
			bool ready = ProcessKiller.KillProcessesByName(ClientProcessName);
			ready = ProcessKiller.KillProcessesByName(AdminClientProcessName) && ready;
			ready = ProcessKiller.KillProcessesByName(HostProcessName) && ready;
			ready = ProcessKiller.KillProcessesByDirectory(PlatformFoldersHelper.GetDataFolder(PlatformFolders.CommonApplicationData)) && ready;

			return ready;
		}

		/// <summary>
		/// The service path is taken only off Unix. Otherwise, a host deployed without the service
		/// is launched only when AutomaticStart is true; a null setting counts as false, and
		/// nothing is started.
		/// </summary>
		public void StartHost()
		{
			// Services are Windows services; on Unix the host is started as the tray host is.
			if (_installer.InstallationPlanner.WillBeServerHostDeployedAsService && Environment.OSVersion.Platform != PlatformID.Unix)
			{
				ServiceController.Start();
			}
			else if (_installer.InstallationPlanner.WillBeServerHostDeployed)
			{
				if (_globalConfiguration.InstallerSettings.AutomaticStart ?? false)
				{
					StartUiHost();
				}
			}
		}

		/// <summary>
		/// Launches the client executable from the Client data folder, for example &lt;Client
		/// folder&gt;\AP.Presentation.Application.exe, without elevation.
		/// </summary>
		public void StartClient()
		{
			string pathToAdminClientExe = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Client), ClientProcessName) + ".exe";
			StartNotElevatedUiProcess(pathToAdminClientExe);
		}

		private bool WasHostRunningBeforeInstallation()
		{
			return _killedProcesses.Contains(HostProcessName);
		}

		/// <summary>
		/// True when the planner deploys the host either as a service or as a tray application.
		/// </summary>
		public bool ShouldHostStart()
		{
			if (_installer.InstallationPlanner.WillBeServerHostDeployedAsService)
				return true;
			if (_installer.InstallationPlanner.WillBeServerHostDeployedAsTrayApplication)
				return true;

			return false;
		}

		public bool RequiresElevation()
		{
			return IsRunningElevated(AdminClientProcessName) || IsRunningElevated(ClientProcessName) || IsRunningElevated(HostProcessName);
		}

		/// <summary>
		/// The match is by name prefix, so any process whose name begins with the given name is
		/// checked too. One elevated match is enough to return true.
		/// </summary>
		private static bool IsRunningElevated(string processName)
		{
			return Process.GetProcesses()
				.Where(x => x.ProcessName.StartsWith(processName))
				.Any(x => x.GetElevationStatus() == ElevationStatus.Elevated);
		}

		/// <summary>
		/// If the file is missing, this logs and returns without an error. When the file exists,
		/// the process is started and not awaited.
		/// </summary>
		private static void StartNotElevatedUiProcess(string exeFilename)
		{
			ManagerEventSource.Log.InstallationStartHostStart(exeFilename);

			if (File.Exists(exeFilename))
			{
				new ProcessExecuter()
					// Mono finds a relative file name from the working directory given, Windows from this one.
					.Start(Path.GetFullPath(exeFilename), true)
					.WithWorkingDirectory(Path.GetDirectoryName(exeFilename))
					// Unix has no shell to start it through unelevated: there it runs as the manager does.
					.WithElevationMode(Environment.OSVersion.Platform == PlatformID.Unix ? ElevationMode.AsInvoker : ElevationMode.NotElevated, DirectoryHelper.GetTempDirectory())
					.ExecuteNoWait();

				ManagerEventSource.Log.InstallationStartHostFinish();
			}
			else
			{
				ManagerEventSource.Log.InstallationStartHostNotFound();
			}
		}

		/// <summary>
		/// Builds &lt;Hosts folder&gt;\Eldatix.CD.Host.Desktop.exe and starts it the same way as
		/// the client.
		/// </summary>
		private void StartUiHost()
		{
			string path = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Hosts), HostProcessName) + ".exe";

			StartNotElevatedUiProcess(path);
		}
	}
}
