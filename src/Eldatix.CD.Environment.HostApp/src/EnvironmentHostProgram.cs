/*
 * Console entry point of the environment host: it parses arguments, loads and validates the
 * environment configuration, sets up tracing and then drives an EnvironmentHost through a fixed
 * sequence. That sequence is: initialize, signal a started event, start the modules, signal a
 * modules-started event, block until a stop event is signalled, then stop the modules and dispose
 * the host. Every event name embeds InstanceId, so a peer that knows the same id can observe and
 * control this host through named events.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Configuration;
using Eldatix.CD.ConsoleApplication;
using Eldatix.CD.Environment.Contracts;
using Eldatix.CD.Module.HostApp;
using Eldatix.CD.Platform;
using Eldatix.CD.Tracing;

namespace Eldatix.CD.Environment.HostApp
{
    public sealed class EnvironmentHostProgram : CDConsoleApp
    {
        [Argument]
        public Boolean LaunchDebugger { get; set; }

        [Argument]
        public Boolean ShowModuleConsole { get; set; }

        [Argument]
        public Boolean ShowEnvironmentConsole { get; set; }

        [Argument(Mandatory = true)]
        public DirectoryInfo Environment { get; set; }

        [Argument]
        public String HostName { get; set; }

        [Argument]
        public Guid InstanceId { get; set; }

        /// <summary>
        /// Registers both the host and module-host event sources and a default rolling log, so
        /// anything traced before the environment's own log path is known is still written
        /// somewhere.
        /// </summary>
        public EnvironmentHostProgram()
        {
            Console.Title = "CD Environment (initializing)";

            // Add host event sources
            TraceListener.AddEventSource(EnvironmentHostEventSource.Log);
            TraceListener.AddEventSource(ModuleHostEventSource.Log);

            // Add default trace sink
            TraceListener.LogToRollingFlatFile("HostLogs");
        }

        protected override Task<Int32> MainAsync()
        {
            AppUserModel.TryLoadFromCDEnvVar();

            // Are we allowed to debug environments?
            if (LaunchDebugger && CDEnvVar.AllowEnvironmentHostDebug)
            {
                RequestDebug();
            }

            Log.LoadingConfiguration(Environment.FullName);
            var environmentResult = CDConfiguration.LoadEnvironmentInfo(Environment);

            // Warnings and errors are traced before ValidateSuccessful decides the outcome, so
            // they are recorded whatever it does with them.
            foreach (String warning in environmentResult.Warnings)
            {
                Log.LoadingConfigurationWarning(Environment.FullName, warning);
            }

            foreach (String error in environmentResult.Errors)
            {
                Log.LoadingConfigurationError(Environment.FullName, error);
            }

            CDEnvironmentInfo environmentInfo = environmentResult.ValidateSuccessful();
            Console.Title = String.Format("CD Environment - {0}", environmentInfo.Location);

            WindowVisible = LaunchDebugger || Debugger.IsAttached || ShowEnvironmentConsole;
            // A second log sink under the environment's HostLogsPath, named with HostName; its
            // path is handed to the host as EnvironmentLogFile.
            String logFile = TraceListener.LogToRollingFlatFile(environmentInfo.HostLogsPath, HostName);

            LogAssemblyVersion(typeof(EnvironmentHost));
            LogAssemblyVersion(typeof(EnvironmentServiceClient));
            LogAssemblyVersion(typeof(CDConsoleApp));
            LogAssemblyVersion(typeof(CDPlatform));
            LogAssemblyVersion(typeof(CDTraceListener));

            using (var host = new EnvironmentHost
            {
                InstanceId = InstanceId,
                EnvironmentInfo = environmentInfo,
                EnvironmentLogFile = logFile,
                EnvironmentWindow = WindowHandle,
                LaunchModuleDebugger = LaunchDebugger,
                ShowModuleConsole = ShowModuleConsole,
            })
            {
                // Each SetEvent marks a stage only after the preceding host call returns, and
                // StopModules runs only after the stop event arrives, before the using block
                // disposes the host.
                host.Initialize();
                SetEvent("CDEnvironmentStarted-{0:n}");

                host.StartModules();
                SetEvent("CDModulesStarted-{0:n}");

                WaitEvent("CDEnvironmentStop-{0:n}");
                host.StopModules();

                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Traces the assembly's simple name, its file version and its UTC last write time in
        /// round-trip "O" format; when Location is null, both values are logged as "(unknown)".
        /// </summary>
        private void LogAssemblyVersion(Type type)
        {
            FileVersionInfo version = null;
            DateTime? lastWriteTime = null;

            if (type.Assembly.Location != null)
            {
                version = FileVersionInfo.GetVersionInfo(type.Assembly.Location);
                lastWriteTime = File.GetLastWriteTimeUtc(type.Assembly.Location);
            }

            Log.AssemblyVersion(
                type.Assembly.GetName().Name,
                version?.FileVersion ?? "(unknown)",
                lastWriteTime?.ToString("O") ?? "(unknown)");
        }

        /// <summary>
        /// Signals this instance's named event, through NamedEventMarker when it is in use;
        /// otherwise the OS event must already exist, because OpenExisting does not create it and
        /// throws when it is missing.
        /// </summary>
        private void SetEvent(String format)
        {
            String name = GetEventName(format);

            Log.SettingEvent(name);

            if (NamedEventMarker.IsUsed)
            {
                NamedEventMarker.Set(name);
                return;
            }

            using (var handle = EventWaitHandle.OpenExisting(name))
            {
                handle.Set();
            }
        }

        /// <summary>
        /// Blocks with no timeout until the named event is signalled, using the same two paths as
        /// SetEvent.
        /// </summary>
        private void WaitEvent(String format)
        {
            String name = GetEventName(format);
            Log.WaitingForEvent(name);

            if (NamedEventMarker.IsUsed)
            {
                NamedEventMarker.Wait(name);
                return;
            }

            using (var handle = EventWaitHandle.OpenExisting(name))
            {
                handle.WaitOne();
            }
        }

        /// <summary>
        /// The "n" format renders the Guid as 32 hex digits without hyphens, which are appended to
        /// the event name's prefix.
        /// </summary>
        private String GetEventName(String format)
        {
            return String.Format(CultureInfo.InvariantCulture, format, InstanceId);
        }

        private static EnvironmentHostEventSource Log
        {
            get { return EnvironmentHostEventSource.Log; }
        }

        private static void Main(String[] args)
        {
            Run<EnvironmentHostProgram>(args);

            // Mono waits at exit for threads still inside an in-process module's AppDomain, which
            // may wait on threads it has already stopped; ending the process here matches Windows.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                System.Environment.Exit(System.Environment.ExitCode);
            }
        }
    }
}
