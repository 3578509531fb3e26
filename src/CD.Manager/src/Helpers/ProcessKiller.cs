using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Helpers
{
    /// <summary>
    /// Ends processes before their files are replaced. Each method returns false when a process
    /// could not be ended.
    /// </summary>
    internal static class ProcessKiller
    {
        private const int ExitTimeoutMilliseconds = 30000;

        public static bool KillProcessesByName(string processName)
        {
            var processes = Process.GetProcessesByName(processName);
            if (!processes.Any())
                ManagerEventSource.Log.NoProcessesFound(processName);

            return Kill(processes);
        }

        public static bool KillProcessesByDirectory(string directory)
        {
            var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var processes = Process.GetProcesses().Where(x => GetFileName(x)?.StartsWith(root, StringComparison.OrdinalIgnoreCase) == true);
            return Kill(processes.ToArray());
        }

        private static string GetFileName(Process process)
        {
            try
            {
                return process.MainModule?.FileName;
            }
            catch (Exception)
            {
                // Processes of other users or system processes cannot be inspected.
                return null;
            }
        }

        private static bool Kill(Process[] processes)
        {
            var result = true;
            foreach (var process in processes)
            {
                var processName = process.ProcessName;
                try
                {
                    ManagerEventSource.Log.KillProcess(process.Id, processName);
                    process.Kill();
                    result = process.WaitForExit(ExitTimeoutMilliseconds) && result;
                    ManagerEventSource.Log.ProcessStopFinished(processName);
                }
                catch (Exception ex)
                {
                    ManagerEventSource.Log.KillingProcessFailed(processName, ex.Message);
                    result = false;
                }
            }

            return result;
        }
    }
}
