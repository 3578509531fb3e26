/*
 * Manages the platform host Windows service named "CD Platform Host". sc.exe handles create,
 * config and delete; System.ServiceProcess handles start and stop; WMI's Win32_Service supplies
 * the current start mode. On Unix, IsInstalled and IsChangeRequired return false, which turns
 * Start and TryStop into no-ops. SetStartMode reads the mode first and calls sc.exe only when it
 * differs. A nonzero sc.exe exit code becomes a ServiceInstallerException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Eldatix.CD.Manager.Exceptions;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Common.Helpers;
using System.Management;
using System.Text.RegularExpressions;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Installation;

namespace Eldatix.CD.Manager.Helpers
{
	internal class ServiceController
	{
		private readonly GlobalConfiguration _globalConfiguration;
		private readonly IInstaller _installer;
		/// <summary>
		/// Computed once per instance from the Hosts folder and the configured server application
		/// file name.
		/// </summary>
		private readonly string _hostExePath = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Hosts), GlobalConfiguration.AppSettings.ServerApplicationFilename);
		private const string ServiceName = "CD Platform Host";

		public ServiceController(GlobalConfiguration globalConfiguration, IInstaller installer)
		{
			_globalConfiguration = globalConfiguration;
			_installer = installer;
		}

		public bool IsInstalled()
		{
			// Windows services do not exist on Unix (Mono does not list any).
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				return false;

			return System.ServiceProcess.ServiceController.GetServices().Any(x => x.ServiceName == ServiceName);
		}

		public void Install()
		{
			// sc.exe needs the space after "binPath=". The path is wrapped in escaped quotes so a
			// path with spaces stays one binary path, for example binPath= "\"C:\Program
			// Files\...\host.exe\"".
			ExecuteScExe("installing service", $"create \"{ServiceName}\" binPath= \"\\\"{_hostExePath}\\\"\"");
			SetStartMode(ServiceStartMode.Automatic);
		}

		public void ChangeLogOnAccount(string userName, string password)
		{
			// Both values pass through EscapeArgumentValue, so quotes and trailing backslashes in
			// them cannot end the quoted sc.exe argument early.
			ExecuteScExe("changing service log on account", $"config \"{ServiceName}\" obj= \"{EscapeArgumentValue(userName)}\" password= \"{EscapeArgumentValue(password)}\"");
		}

		public void Uninstall()
		{
			ExecuteScExe("removing service", $"delete \"{ServiceName}\"");
		}

		/// <summary>
		/// Does nothing if the service is missing. Otherwise it forces automatic start, calls Start
		/// only from Stopped, then waits up to 30 seconds for Running. WaitForStatus throws a
		/// timeout exception if Running is not reached.
		/// </summary>
		public void Start()
		{
			if (!IsInstalled())
				return;
			
			SetStartMode(ServiceStartMode.Automatic);

			using (var serviceController = new System.ServiceProcess.ServiceController(ServiceName))
			{
				if (serviceController.Status == ServiceControllerStatus.Stopped)
					serviceController.Start();
				serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
			}
		}

		/// <summary>
		/// Logs any failure and then rethrows it, so callers still see the exception.
		/// </summary>
		public void TryStop()
		{
			if (!IsInstalled())
				return;

			try
			{
				using (var serviceController = System.ServiceProcess.ServiceController.GetServices().FirstOrDefault(x => x.ServiceName == ServiceName))
				{
					if (serviceController != null)
					{
						if (serviceController.Status != ServiceControllerStatus.Stopped)
						{
							serviceController.Stop();
							serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
						}
					}
				}

			}
			catch (Exception ex)
			{
				ManagerEventSource.Log.InstallationStopServiceFailed(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// With service deployment and AutomaticStart true, a change is needed unless the mode is
		/// Automatic; errors in that read propagate. In every other case a change is needed unless
		/// the service is Disabled. Errors in the second read are logged and count as no change.
		/// For example, service deployment with AutomaticStart null falls to the Disabled check.
		/// </summary>
		public bool IsChangeRequired()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				return false;

			if (_installer.InstallationPlanner.WillBeServerHostDeployedAsService)
			{
				if (_globalConfiguration.InstallerSettings.AutomaticStart ?? false)
				{
					return GetStartMode() != ServiceStartMode.Automatic;
				}
			}

			try
			{
				return GetStartMode() != ServiceStartMode.Disabled;
			}
			catch (Exception)
			{
				ManagerEventSource.Log.InstallationRetrieveServiceInfoFailed();
				return false;
			}
		}

		private void SetStartMode(ServiceStartMode startMode)
		{
			if (startMode == GetStartMode())
				return;

			string startTypeArg;

			switch (startMode)
			{
				case ServiceStartMode.Automatic:
					startTypeArg = "auto";
					break;
				case ServiceStartMode.Disabled:
					startTypeArg = "disabled";
					break;
				case ServiceStartMode.Manual:
					startTypeArg = "manual";
					break;
				default:
					throw new InvalidEnumArgumentException($"ServiceStartMode with value: {startMode}");
			}

			ExecuteScExe($"changing service start mode to {startMode}", $"config \"{ServiceName}\" start= {startTypeArg}");
		}

		/// <summary>
		/// An absent service reads as Disabled, so setting Disabled on a missing service runs no
		/// sc.exe command. WMI values "boot" and "system" map to Automatic, and any other unknown
		/// value throws.
		/// </summary>
		private ServiceStartMode GetStartMode()
		{
			string queryString = $"SELECT * FROM Win32_Service WHERE Name = '{ServiceName}'";


			using (var searcher = new ManagementObjectSearcher(queryString))
			using (var service = searcher.Get().OfType<ManagementObject>().FirstOrDefault())

			{
				if (service != null)
				{
					string startMode = service["StartMode"].ToString().ToLowerInvariant();
					switch (startMode)
					{
						case "system":
						case "boot":
						case "automatic":
						case "auto":
							return ServiceStartMode.Automatic;
						case "manual":
							return ServiceStartMode.Manual;
						case "disabled":
							return ServiceStartMode.Disabled;
						default:
							throw new InvalidEnumArgumentException($"ServiceStartMode: {startMode}!");
					}
				}
				else
				{
					return ServiceStartMode.Disabled;
				}
			}
		}

		/// <summary>
		/// Follows the Windows command-line quoting rules. Backslashes before a quote are doubled
		/// and the quote is escaped, so a"b becomes a\"b. Trailing backslashes are doubled so they
		/// do not escape the closing quote, so x\ becomes x\\. Null or empty values are returned
		/// unchanged.
		/// </summary>
		private static string EscapeArgumentValue(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			return Regex.Replace(escaped, @"(\\+)$", "$1$1");
		}

		private void ExecuteScExe(string action, string arguments)
		{
			var startInfo = new ProcessStartInfo
			{
				FileName = "sc.exe",
				Arguments = arguments,
				UseShellExecute = false,
				CreateNoWindow = true
			};

			// Password should not be logged
			arguments = Regex.Replace(arguments, @"(.*)( password=\ "")(.*)("".*)", "$1$2***$4");
			// Only the masked copy is logged, for example password= "***". startInfo already holds
			// the real arguments, so the masking does not change what sc.exe receives.
			ManagerEventSource.Log.ProcessStarted(typeof(ServiceController).Name, startInfo.FileName, arguments);

			// Waits without a time limit for sc.exe to exit. If Process.Start returns null, no
			// exit code is checked.
			using (var process = Process.Start(startInfo))
			{
				if (process != null)
				{
				process.WaitForExit();

				if (process.ExitCode != 0)
					throw new ServiceInstallerException(string.Format($"Error during {action}! Process exit code: {process.ExitCode}. See: https://msdn.microsoft.com/en-us/library/aa393660(v=vs.85).aspx."));
				}
			}
		}
	}
}
