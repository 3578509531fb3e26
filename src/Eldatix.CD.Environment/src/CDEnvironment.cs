/*
 * Launches an environment host process and follows its lifecycle. StartAsync creates three named
 * manual-reset events keyed by InstanceId and starts the host executable with command-line
 * arguments. It places the host in a job object that kills it when the job handle closes, and
 * returns a task that settles when the host signals the started event or the process exits. On the
 * started signal it connects a service client and registers an in-process owner module; status
 * changes come back through that module into Modules and ModulesChanged. StopAsync only sets the
 * stop event, and the exit handler tears everything down and completes the tasks, faulting them on
 * a non-zero exit code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Platform;
using Eldatix.CD.Win32;

namespace Eldatix.CD.Environment
{
    /// <summary>
    /// Disabled sets CreateNoWindow, Visible passes -ShowEnvironmentConsole, and Hidden does
    /// neither.
    /// </summary>
    public enum CDConsoleMode
    {
        Disabled,
        Hidden,
        Visible
    }

    public sealed class CDEnvironment : IDisposable
    {
        /// <summary>
        /// Zero or one; the CompareExchange in StartAsync lets only one caller launch, and it is
        /// reset to zero on a failed start or on process exit so StartAsync can launch again.
        /// </summary>
        private int _started;
        private System.Diagnostics.Process _process;
        private JobObject _jobObject;
        private EventWaitHandle _startedEvent;
        private RegisteredWaitHandle _startedEventWait;
        private EventWaitHandle _modulesStartedEvent;
        private RegisteredWaitHandle _modulesStartedEventWait;
        private EventWaitHandle _stopEvent;
        private TaskCompletionSource<object> _startedTcs;
        private TaskCompletionSource<object> _stoppedTcs;
        private Contracts.EnvironmentServiceClient _serviceClient;
        private CDEnvironmentOwnerModule _moduleService;

        public System.IO.DirectoryInfo Environment { get; set; }
        public System.IO.DirectoryInfo Platform { get; set; }
        public Guid InstanceId { get; set; }
        public bool? LaunchDebugger { get; set; }
        public CDConsoleMode EnvironmentConsoleMode { get; set; }
        public bool ShowModuleConsole { get; set; }
        public string HostName { get; set; }

        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler<CDModuleInstanceEventArgs> ModulesChanged;
        public event EventHandler ModulesStarted;

        /// <summary>
        /// Replaced as a whole on every status change rather than mutated, so a reader holding the
        /// old collection sees a consistent list; starts empty.
        /// </summary>
        public IReadOnlyCollection<Contracts.ModuleInstance> Modules { get; private set; } =
            new System.Collections.ObjectModel.ReadOnlyCollection<Contracts.ModuleInstance>(new Contracts.ModuleInstance[0]);

        public Contracts.IEnvironmentService Client
        {
            get { return _serviceClient; }
        }

        public Task StartAsync()
        {
            // A repeated or concurrent call gets an already completed task and does not wait for
            // the host.
            if (Interlocked.CompareExchange(ref _started, 1, 0) != 0)
            {
                return Task.CompletedTask;
            }

            try
            {
                Environment = CDPlatform.EnsureEnvironment(Environment);

                if (HostName == null)
                {
                    using (var p = System.Diagnostics.Process.GetCurrentProcess())
                    {
                        HostName = p.ProcessName;
                    }
                }

                // The events must exist before the host starts so it can open them by name;
                // "{0:n}" embeds InstanceId as 32 hex digits without hyphens, giving each instance
                // its own names.
                _modulesStartedEvent = CreateManualResetEvent("CDModulesStarted-{0:n}");
                _startedEvent = CreateManualResetEvent("CDEnvironmentStarted-{0:n}");
                _stopEvent = CreateManualResetEvent("CDEnvironmentStop-{0:n}");

                var startInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    Arguments = CreateEnvironmentHostArgs(),
                    FileName = CDPlatform.EnsureEnvironmentHostPath(Platform),
                    UseShellExecute = false,
                    CreateNoWindow = (EnvironmentConsoleMode == CDConsoleMode.Disabled)
                };

                _startedTcs = new TaskCompletionSource<object>();
                _stoppedTcs = new TaskCompletionSource<object>();

                // Infinite timeout with executeOnlyOnce true, so each callback runs once on the
                // thread pool; a manual-reset event stays signaled, so a signal set before this
                // registration is still seen.
                _startedEventWait = ThreadPool.RegisterWaitForSingleObject(_startedEvent, OnStartedEventSet, null, -1, true);
                _modulesStartedEventWait = ThreadPool.RegisterWaitForSingleObject(_modulesStartedEvent, OnModulesStartedEventSet, null, -1, true);
                if (Contracts.NamedEventMarker.IsUsed)
                {
                    Contracts.NamedEventMarker.Forward(GetEventName("CDEnvironmentStarted-{0:n}"), _startedEvent);
                    Contracts.NamedEventMarker.Forward(GetEventName("CDModulesStarted-{0:n}"), _modulesStartedEvent);
                }

                _process = new System.Diagnostics.Process()
                {
                    EnableRaisingEvents = true,
                    StartInfo = startInfo
                };
                _process.Exited += OnProcessExited;
                _process.Start();
                // With kill-on-close set, disposing the job object in Dispose also ends the host
                // if it is still running.
                _jobObject = new JobObject();
                _jobObject.SetKillOnJobClose();
                _jobObject.AssignProcess(_process);

                // WhenAny yields whichever task finishes first and Unwrap passes on its outcome,
                // so a host that exits with a non-zero code before signalling makes the start task
                // fault.
                return Task.WhenAny(_startedTcs.Task, _stoppedTcs.Task).Unwrap();
            }
            catch
            {
                // Lets a later call try again; the original exception is rethrown unchanged.
                _started = 0;
                throw;
            }
        }

        /// <summary>
        /// Builds the host command line. For example, Environment C:\env, HostName "my host" and a
        /// set InstanceId give "-Environment:C:\env" "-HostName:my host"
        /// -InstanceId:xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, each part quoted as shown.
        /// </summary>
        private string CreateEnvironmentHostArgs()
        {
            var args = new List<string>
            {
                string.Format("\"-Environment:{0}\"", Environment.FullName)
            };

            if (!string.IsNullOrWhiteSpace(HostName))
            {
                args.Add(QuoteArgument(string.Format("-HostName:{0}", HostName.Trim())));
            }

            if (ShowModuleConsole)
            {
                args.Add("-ShowModuleConsole");
            }
            if (EnvironmentConsoleMode == CDConsoleMode.Visible)
            {
                args.Add("-ShowEnvironmentConsole");
            }
            // When LaunchDebugger is null, the flag follows whether a debugger is attached to this
            // process.
            if (LaunchDebugger ?? System.Diagnostics.Debugger.IsAttached)
            {
                args.Add("-LaunchDebugger");
            }
            // "D" writes the id with hyphens, unlike the "n" format used in event names.
            if (InstanceId != Guid.Empty)
            {
                args.Add(string.Format("-InstanceId:{0:D}", InstanceId));
            }

            return string.Join(" ", args);
        }

        /// <summary>
        /// Applies Windows command-line quoting: backslashes before a quote are doubled and the
        /// quote escaped, and trailing backslashes are doubled so they cannot escape the closing
        /// quote. Example: a\"b becomes "a\\\"b", and x\ becomes "x\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            escaped = System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Only signals the host; the returned task completes in OnProcessExited when the host
        /// exits, and faults if the exit code is non-zero.
        /// </summary>
        public Task StopAsync()
        {
            if (_started == 0)
            {
                return Task.CompletedTask;
            }

            _stopEvent.Set();
            if (Contracts.NamedEventMarker.IsUsed)
            {
                Contracts.NamedEventMarker.Set(GetEventName("CDEnvironmentStop-{0:n}"));
            }
            return _stoppedTcs.Task;
        }

        /// <summary>
        /// Releases events, then closes the client and the module endpoint, then kills the host.
        /// The InvalidOperationException that Kill throws for a process that has already exited is
        /// ignored.
        /// </summary>
        public void Dispose()
        {
            DisposeStopEvent();
            DisposeStartedEvent();
            DisposeModulesStartedEvent();
            DisposeServiceClient();
            DisposeModuleService();

            try
            {
                _process?.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            _process?.Dispose();
            _process = null;
            _jobObject?.Dispose();
            _jobObject = null;
        }

        /// <summary>
        /// Called from the owner module when the host reports a change; it re-reads the whole list
        /// from the host, and a missing client or a communication failure leaves Modules empty.
        /// </summary>
        internal void OnModuleStatusChanged(string moduleName, bool isReady)
        {
            Contracts.ModuleInstance[] modules = null;
            try
            {
                modules = Client?.GetModules();
            }
            catch (System.ServiceModel.CommunicationException)
            {
            }
            Modules = new System.Collections.ObjectModel.ReadOnlyCollection<Contracts.ModuleInstance>(
                modules ?? new Contracts.ModuleInstance[0]);
            Interlocked.MemoryBarrier();
            // If no module has that name, moduleInstance is null and the event-args constructor
            // throws ArgumentNullException before any handler runs.
            var moduleInstance = Modules.FirstOrDefault(m => m.Name == moduleName);
            ModulesChanged?.Invoke(this, new CDModuleInstanceEventArgs(moduleInstance));
        }

        /// <summary>
        /// Creates the client and registers the owner module before completing the start task, so
        /// Client is set when an awaiting caller resumes.
        /// </summary>
        private void OnStartedEventSet(object state, bool timedout)
        {
            DisposeStartedEvent();

            _serviceClient = new Contracts.EnvironmentServiceClient(InstanceId);
            _moduleService = new CDEnvironmentOwnerModule(this);
            _moduleService.Register();

            // TrySetResult because the exit handler may already have completed this task.
            _startedTcs.TrySetResult(null);
            Started?.Invoke(this, EventArgs.Empty);
        }

        private void OnModulesStartedEventSet(object state, bool timedout)
        {
            DisposeModulesStartedEvent();
            ModulesStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the process Exited event. ExitCode is read from sender because _process has
        /// already been cleared; Stopped is raised only after both tasks are completed.
        /// </summary>
        private void OnProcessExited(object sender, EventArgs e)
        {
            _started = 0;
            _process = null;

            System.Threading.Thread.MemoryBarrier();

            // Abort rather than Close because the host is gone. Nulling the client first makes
            // Dispose skip Close. Cleanup ends before the tasks complete, so a caller that
            // disposes once StopAsync completes does not run it a second time alongside.
            _serviceClient?.Abort();
            _serviceClient = null;
            Dispose();

            // On exit code 0 the start task also completes successfully if it was still pending,
            // even though the host never signalled started.
            if (((System.Diagnostics.Process)sender).ExitCode == 0)
            {
                _startedTcs.TrySetResult(null);
                _stoppedTcs.SetResult(null);
            }
            else
            {
                var ex = new InvalidOperationException("Environment host application exited with a non-zero code.");
                _startedTcs.TrySetException(ex);
                _stoppedTcs.SetException(ex);
            }
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        private void DisposeStartedEvent()
        {
            // Unregister before disposing the handle the wait is on. No handle is passed to be set
            // when the wait has ended: this one is disposed right here, and Mono would set it after
            // this callback returns, an unhandled error that ends the process.
            _startedEventWait?.Unregister(null);
            _startedEventWait = null;
            _startedEvent?.Dispose();
            _startedEvent = null;
        }

        /// <summary>
        /// Same unregister-then-dispose order as DisposeStartedEvent, for the same reason.
        /// </summary>
        private void DisposeModulesStartedEvent()
        {
            _modulesStartedEventWait?.Unregister(null);
            _modulesStartedEventWait = null;
            _modulesStartedEvent?.Dispose();
            _modulesStartedEvent = null;
        }

        private void DisposeStopEvent()
        {
            _stopEvent?.Dispose();
            _stopEvent = null;
        }

        /// <summary>
        /// Close throws CommunicationException on a faulted channel; it is swallowed so the rest of
        /// Dispose still runs.
        /// </summary>
        private void DisposeServiceClient()
        {
            try
            {
                _serviceClient?.Close();
            }
            catch (System.ServiceModel.CommunicationException)
            {
            }
            _serviceClient = null;
        }

        private void DisposeModuleService()
        {
            _moduleService?.Dispose();
            _moduleService = null;
        }

        /// <summary>
        /// Manual reset with an initially unsignaled state, so once the host sets it, the event
        /// stays set for every waiter.
        /// </summary>
        private EventWaitHandle CreateManualResetEvent(string format)
        {
            var name = GetEventName(format);
            if (Contracts.NamedEventMarker.IsUsed)
            {
                Contracts.NamedEventMarker.Clear(name);
            }
            return new EventWaitHandle(false, EventResetMode.ManualReset, name);
        }

        /// <summary>
        /// Invariant culture keeps names identical to those the host builds. For example,
        /// "CDEnvironmentStop-{0:n}" becomes "CDEnvironmentStop-" followed by the 32-digit id.
        /// </summary>
        private string GetEventName(string format)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, InstanceId);
        }
    }
}
