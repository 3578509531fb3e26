/*
 * Checks that the controller program on disk has a version listed in the adapter settings, then
 * launches it unless a process with its name is already running. StartMachineApplications runs the
 * version check first and the start second, stopping at the first failure and passing the message
 * out through error. The version check reads the file's FileVersion and compares it with each
 * configured entry until one matches. Failures are logged to the event source and returned as text
 * instead of being thrown to the caller. The executable path is fixed once, when the type loads.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.VendingMachines;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    class ProcessManager
    {
        /// <summary>
        /// On Unix the program is expected next to the adapter's binaries; on any other platform it
        /// is expected at a fixed Windows path.
        /// </summary>
        private static readonly string TBControlPath = Environment.OSVersion.Platform == PlatformID.Unix ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TB_control.exe") : @"C:\TB\TB_control.exe";

        /// <summary>
        /// Returns true only when both steps succeed; on false, error holds the message from
        /// whichever step failed.
        /// </summary>
        public static bool StartMachineApplications(string deviceId, out string error)
        {
            error = null;

            // The version is checked first so an unsupported program is never launched. On
            // success, error stays null.
            if (!CheckMachineApplicationVersions(deviceId, ref error))
            {
                return false;
            }

            if (!StartController(deviceId, ref error))
            {
                return false;
            }

            return true;
        }

        private static bool CheckMachineApplicationVersions(string deviceId, ref string error)
        {
            try
            {
                // A missing file, or a FileVersion that is null or not a parsable version, throws
                // and is reported by the catch below.
                var controlVersion = Version.Parse(FileVersionInfo.GetVersionInfo(TBControlPath).FileVersion);
                // An empty list of supported versions fails the check.
                var isValidTBControlApp = LantarioTB300Settings.Instance.TBControlVersion.Any(x => VersionCheck(x, controlVersion));

                if (!isValidTBControlApp)
                {
                    // The message lists every configured entry, so the operator can see all
                    // accepted versions and not just the first one.
                    error = $"Version check error for {TBControlPath}. Found version is '{controlVersion}' (required is '{string.Join(", ", LantarioTB300Settings.Instance.TBControlVersion)}')";
                    VendingMachinesEventSource.Log.VersionCheckError(deviceId, TBControlPath, controlVersion.ToString(), string.Join(", ", LantarioTB300Settings.Instance.TBControlVersion));
                    return false;
                }
            }
            catch (Exception exception)
            {
                error = $"Version validation error: '{exception.Message}'";
                VendingMachinesEventSource.Log.Failure(error);
                return false;
            }

            return true;
        }

        private static bool VersionCheck(string supportedVersion, Version controlVersion)
        {
            if (supportedVersion.Contains("*"))
            {
                int? major = null;
                int? minor = null;
                int? build = null;
                int? revision = null;

                var versionFields = supportedVersion.Split('.');

                if (versionFields.Length > 0 && versionFields[0] != "*" && int.TryParse(versionFields[0], out int fieldValue))
                {
                    major = fieldValue;
                }

                if (versionFields.Length > 1 && versionFields[1] != "*" && int.TryParse(versionFields[1], out fieldValue))
                {
                    minor = fieldValue;
                }

                if (versionFields.Length > 2 && versionFields[2] != "*" && int.TryParse(versionFields[2], out fieldValue))
                {
                    build = fieldValue;
                }

                if (versionFields.Length > 3 && versionFields[3] != "*" && int.TryParse(versionFields[3], out fieldValue))
                {
                    revision = fieldValue;
                }

                // A field missing from the file's version reads as -1. So "1.2.0.*" fails against
                // a two-part version 1.2, because its Build is -1, not 0.
                if ((major.HasValue && major != controlVersion.Major) ||
                    (minor.HasValue && minor != controlVersion.Minor) ||
                    (build.HasValue && build != controlVersion.Build) ||
                    (revision.HasValue && revision != controlVersion.Revision))
                {
                    return false;
                }

                return true;
            }
            else
            {
                // Without "*", the trimmed entry must equal the version's text, which has as many
                // fields as FileVersion had. So "1.2.3" does not match 1.2.3.0.
                return supportedVersion.Trim() == controlVersion.ToString();
            }
        }

        /// <summary>
        /// Turns any exception from the check or the launch into an error message and a false
        /// result.
        /// </summary>
        private static bool StartController(string deviceId, ref string error)
        {
            const string processName = "TB_control";

            try
            {
                CheckProcess(deviceId, processName, TBControlPath);
            }
            catch (Exception exception)
            {
                error = $"{deviceId}: LantarioTB300Adapter: process start error for {processName}: '{exception.Message}'.";
                VendingMachinesEventSource.Log.Failure(error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// If the process is already running, nothing is started and this counts as success.
        /// </summary>
        private static void CheckProcess(string deviceId, string processName, string applicationPath)
        {
            // The name has no ".exe". Any running process with this name counts, so a second
            // instance is not started.
            if (Process.GetProcessesByName(processName).Length == 0)
            {
                StartProcess(deviceId, processName, applicationPath);
            }
            else
            {
                VendingMachinesEventSource.Log.Info($"{deviceId}: LantarioTB300Adapter: process is running ({processName}).");
            }
        }
        
        /// <summary>
        /// A missing file throws here, and StartController reports it as a start error.
        /// </summary>
        private static void StartProcess(string deviceId, string processName, string applicationPath)
        {
            if (!File.Exists(applicationPath))
            {
                throw new Exception($"LantarioTB300Adapter: file not found - '{applicationPath}'");
            }

            // Starts the program in its own folder rather than the adapter's working directory.
            var processStartInfo = new ProcessStartInfo(applicationPath)
            {
                WorkingDirectory = Path.GetDirectoryName(applicationPath)
            };

            // Does not wait for the process. Success means only that it was launched.
            Process.Start(processStartInfo);
            VendingMachinesEventSource.Log.Info($"{deviceId}: LantarioTB300Adapter: process was successfuly started ({processName}).");
        }
    }
}
