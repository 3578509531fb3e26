/*
 * Watches one module for the host. A periodic timer pings it, a one-shot timer faults it if it has
 * not reached an expected status in time, and an Exited subscription faults it when its host
 * process dies. Every timer and process field is guarded by _syncRoot.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Eldatix.CD.Environment.Contracts;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class ModuleWatchdog
    {
        private readonly Module _module;
        private Timer _timer;
        private Timer _pingTimer;
        private Process _watchedProcess;
        private readonly Object _syncRoot = new Object();

        public ModuleWatchdog(Module module)
        {
            if (module == null)
                throw new ArgumentNullException("module");

            _module = module;
        }

        public void StartPinging()
        {
            lock (_syncRoot)
            {
                if (_pingTimer == null)
                {
                    // The first ping fires immediately and then every PingPeriod; calling this
                    // again while pinging is ignored.
                    _pingTimer = new Timer(Ping, null, TimeSpan.Zero, _module.PingPeriod);
                }
            }
        }

        public void StopPinging()
        {
            lock (_syncRoot)
            {
                _pingTimer?.Dispose();
                _pingTimer = null;
            }
        }

        public void StopWatchingProcess()
        {
            lock (_syncRoot)
            {
                if (_watchedProcess != null)
                {
                    _watchedProcess.Exited -= OnProcessExited;
                    _watchedProcess = null;
                }
            }
        }

        public void ExpectStatusIn(TimeSpan timeout, ModuleStatus expectedStatus)
        {
            lock (_syncRoot)
            {
                Log.ModuleStatusExpected(
                    _module.Name,
                    _module.Status.ToString(),
                    expectedStatus.ToString(),
                    DateTimeOffset.UtcNow.Add(timeout).ToString("O"));

                // Any earlier deadline is dropped, so only the most recent expectation can fault
                // the module.
                ClearTimeout();
                _timer = new Timer(ExpectStatus, expectedStatus, timeout, Timeout.InfiniteTimeSpan);
            }
        }

        public void StartWatchingProcess(Process process)
        {
            lock (_syncRoot)
            {
                // StopWatchingProcess must run between two watched processes, as HostedModule does
                // before killing its process on a fault.
                if (_watchedProcess != null)
                {
                    throw new InvalidOperationException(
                        string.Format("A process ID {0} is already being watched.", _watchedProcess.Id));
                }

                _watchedProcess = process;
                _watchedProcess.Exited += OnProcessExited;
            }
        }

        public void ClearTimeout()
        {
            lock (_syncRoot)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void ExpectStatus(object state)
        {
            // Monitor locks are re-entrant, so ClearTimeout can take _syncRoot again on this
            // thread.
            lock (_syncRoot)
            {
                ClearTimeout();

                ModuleStatus expectedStatus = (ModuleStatus)state;

                // Example: if Started is expected within one minute and Status is anything else at
                // expiry, a TimeoutException faults the module; if the module got there in time,
                // nothing happens.
                if (_module.Status != expectedStatus)
                {
                    _module.Fault(new TimeoutException(
                        string.Format("Module {0} didn't enter ", _module.Name) +
                        expectedStatus +
                        " status within the required time."));
                }
            }
        }

        private void Ping(Object state)
        {
            // Runs on a thread-pool timer thread without taking _syncRoot.
            _module.Ping();
        }

        private void OnProcessExited(Object sender, EventArgs e)
        {
            // Stops pings and unsubscribes before faulting, so the dead process is neither pinged
            // again nor reported twice.
            StopPinging();
            StopWatchingProcess();

            var process = (Process)sender;
            _module.Fault(new Exception(
                string.Format("Module {0} host process ID ", _module.Name) +
                string.Format("{0} unexpectedly exited.", process.Id)));
        }

        private static EnvironmentHostEventSource Log
        {
            get { return EnvironmentHostEventSource.Log; }
        }
    }
}
