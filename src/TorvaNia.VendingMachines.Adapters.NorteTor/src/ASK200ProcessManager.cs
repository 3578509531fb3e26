/*
 * Makes sure the two ASK device programs are present in an allowed version and running.
 * StartMachineApplications runs three steps in order and stops at the first failure: it checks the
 * file versions of both executables against the lists in NorteTorSettings, then starts the
 * controller, then the guard. Each step reports failure through the shared error string and a
 * VendingMachinesEventSource entry instead of throwing. A program already running under its
 * process name is left alone; otherwise it is launched from its executable path.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class ASK200ProcessManager
    {
        // On Unix the programs are looked for beside the adapter; on Windows in C:\ASK.
        private static readonly string AskFolder = Environment.OSVersion.Platform == PlatformID.Unix ? AppDomain.CurrentDomain.BaseDirectory : "C:\\ASK";
        /// <summary>
        /// The .exe file names are used on every platform; only the folder depends on the OS.
        /// </summary>
        private static readonly string AskControlPath = Path.Combine(AskFolder, "ASK_askcontrol.exe");
        private static readonly string AskGuardPath = Path.Combine(AskFolder, "ask_guard.exe");

        /// <summary>
        /// Returns true only when all three steps succeed. On false, error holds the failing step's
        /// message and later steps are skipped, so the guard is never started if the controller
        /// version or start failed.
        /// </summary>
        public static bool StartMachineApplications(string deviceId, out string error)
        {
            error = null;
            if (!CheckMachineApplicationVersions(deviceId, ref error))
            {
                return false;
            }

            if (!StartController(deviceId, ref error))
            {
                return false;
            }

            if (!StartGuard(deviceId, ref error))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A version passes when it equals one of the configured strings; only the configured side
        /// is trimmed, and the found version is compared exactly as read. The controller is checked
        /// first, so a mismatch there hides any guard mismatch. Any exception, such as a missing
        /// file, becomes false with its message in error.
        /// </summary>
        private static bool CheckMachineApplicationVersions(string deviceId, ref string error)
        {
            try
            {
                var controlVersion = FileVersionInfo.GetVersionInfo(AskControlPath).FileVersion;
                var guardVersion = FileVersionInfo.GetVersionInfo(AskGuardPath).FileVersion;

                if (!NorteTorSettings.Instance.AskControlVersion.Any(x => x.Trim() == controlVersion))
                {
                    error = $"Version check error for {AskControlPath}. Found version is '{controlVersion}' (required is '{string.Join(", ", NorteTorSettings.Instance.AskControlVersion)}')";
                    VendingMachinesEventSource.Log.VersionCheckError(deviceId, AskControlPath, controlVersion, string.Join(", ", NorteTorSettings.Instance.AskControlVersion));
                    return false;
                }

                if (!NorteTorSettings.Instance.AskGuardVersion.Any(x => x.Trim() == guardVersion))
                {
                    error = $"Version check error for {AskGuardPath}. Found version is '{guardVersion}' (required is '{string.Join(", ", NorteTorSettings.Instance.AskGuardVersion)}')";
                    VendingMachinesEventSource.Log.VersionCheckError(deviceId, AskGuardPath, guardVersion, string.Join(", ", NorteTorSettings.Instance.AskGuardVersion));
                    return false;
                }
            }
            catch(Exception ex)
            {
                error = $"Version validation error: '{ex.Message}'";
                VendingMachinesEventSource.Log.Failure(error);
                return false;
            }
            return true;
        }

        private static bool StartController(string deviceId, ref string error)
        {
            // The process name has no extension, matching the form Process.GetProcessesByName
            // uses.
            var processName = "ASK_askcontrol";
            try
            {
                CheckProcess(deviceId, processName, AskControlPath);
            }
            catch (Exception ex)
            {
                error = $"{deviceId}: NorteTorAdapter: process start error for {processName}: '{ex.Message}'.";
                VendingMachinesEventSource.Log.Failure(error);
                return false;
            }
            return true;
        }

        private static bool StartGuard(string deviceId, ref string error)
        {
            var processName = "ask_guard";
            try
            {
                CheckProcess(deviceId, processName, AskGuardPath);
            }
            catch (Exception ex)
            {
                error = $"{deviceId}: NorteTorAdapter: process start error for {processName}: '{ex.Message}'.";
                VendingMachinesEventSource.Log.Failure(error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detection is by name only, so any process with that name counts as running, wherever it
        /// was started from.
        /// </summary>
        private static void CheckProcess(string deviceId, string processName, string applicationPath)
        {
            if (Process.GetProcessesByName(processName).Length == 0)
            {
                StartProcess(deviceId, processName, applicationPath);
            }
            else
            {
                VendingMachinesEventSource.Log.Info($"{deviceId}: NorteTorAdapter: process is running ({processName}).");
            }
        }

        /// <summary>
        /// Launches the program with its own folder as the working directory and does not wait for
        /// it. Success here means only that the start call returned.
        /// </summary>
        private static void StartProcess(string deviceId, string processName, string applicationPath)
        {
            // Checked up front so a missing file produces a message that names the path.
            if (!File.Exists(applicationPath))
            {
                throw new Exception($"NorteTorAdapter: file not found - '{applicationPath}'");
            }
            Process.Start(new ProcessStartInfo(applicationPath)
            {
                WorkingDirectory = Path.GetDirectoryName(applicationPath)
            });
            VendingMachinesEventSource.Log.Info($"{deviceId}: NorteTorAdapter: process was successfuly started ({processName}).");
        }
    }
}
