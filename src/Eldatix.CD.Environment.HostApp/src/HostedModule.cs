/*
 * Runs a module in a separate module host process, using the 32-bit host program when
 * Force32BitProcess is set and the regular one otherwise. StartHost launches the process, copies
 * its console streams into log files when paths are set, asks the base class to expect
 * initialization, and then hands the process to the watchdog so that an unexpected exit faults the
 * module. On a fault, watching stops first and the process is then killed; CanRestart is set so
 * the module may be started again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Eldatix.CD.Configuration;
using Eldatix.CD.Environment.Contracts;
using Eldatix.CD.Module.HostApp;
using Eldatix.CD.Module.HostApp32;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class HostedModule : Module
    {
        public HostedModule(EnvironmentHost host, CDModuleInfo moduleInfo)
            : base(host, moduleInfo.Name)
        {
            Type moduleHostMain = moduleInfo.Force32BitProcess
                ? typeof(ModuleHostProgram32)
                : typeof(ModuleHostProgram);

            StartInfo = new HostedModuleStartInfo
            {
                InstanceId = host.InstanceId,
                Environment = EnvironmentInfo.Location.FullName,
                ModuleName = Name,
                ModuleHostPath = moduleHostMain.Assembly.Location,
                WorkingDirectory = moduleInfo.Location.FullName,
                ShowConsoleWindow = host.ShowModuleConsole,
                LaunchDebugger = EnvironmentInfo.DebugModules.Any() ?
                    EnvironmentInfo.DebugModules.Contains(Name) :
                    host.LaunchModuleDebugger,
            };

            CanRestart = true;
        }

        public HostedModuleStartInfo StartInfo { get; }
        private Process Process { get; set; }

        protected override void OnFaulted()
        {
            // Unsubscribing before Kill keeps the resulting exit from reaching the watchdog's
            // Exited handler and raising a second fault.
            Watchdog.StopWatchingProcess();

            try
            {
                Process?.Kill();
            }
            catch (InvalidOperationException)
            {
                // Process has probably exited.
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Process has probably exited.
            }
        }

        protected override void StartHost()
        {
            StartProcess();
            ExpectInitialized();
            Watchdog.StartWatchingProcess(Process);
        }

        private void StartProcess()
        {
            // Only one live process is allowed per module; a previous Process that has exited is
            // simply replaced.
            if (Process != null && !Process.HasExited)
            {
                throw new InvalidOperationException(
                    String.Format("A module host process ID {0} is already running.", Process.Id));
            }

            if (!StartInfo.ShowConsoleWindow)
            {
                // Console redirection is prepared only when no console window is shown; the output
                // paths are read back after the process starts.
                StartInfo.EnableConsoleRedirection(EnvironmentInfo.ModulesLogsPath);
            }

            Process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = StartInfo.ToProcessStartInfo(),
                };

            if (Process.Start())
            {
                // Each stream is read only when a path was set, since reading StandardOutput or
                // StandardError of a process without redirection throws.
                if (StartInfo.StandardOutputPath != null)
                {
                    StartRedirection(Process.StandardOutput, StartInfo.StandardOutputPath);
                }

                if (StartInfo.StandardErrorPath != null)
                {
                    StartRedirection(Process.StandardError, StartInfo.StandardErrorPath);
                }
            }
        }

        /// <summary>
        /// Copies raw bytes from the reader's BaseStream, bypassing its decoding, on a long-running
        /// task until the process closes the stream.
        /// </summary>
        private void StartRedirection(StreamReader source, String logFilePath)
        {
            StartNewLongRunningTask(async () =>
                {
                    try
                    {
                        // Append adds to a log file that already exists; any copy failure
                        // is only logged and the module keeps running.
                        using (FileStream log = File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        {
                            await source.BaseStream.CopyToAsync(log);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.ModuleOutputRedirectionFailed(
                            StartInfo.ModuleName,
                            logFilePath,
                            ex.ToString());
                    }
                });
        }
    }
}
