/*
 * Coordinates one development host process across processes through named system objects that
 * every instance opens under the same names: a mutex for single-instance ownership, two auto-reset
 * events that other processes set to signal a second launch or a start-environment request, and a
 * manual-reset event that marks the host as running. A host process takes the mutex, calls
 * EnableRaisingEvents so the two events surface as .NET events on thread-pool threads, and sets
 * the running flag. Clients either set the events directly or call TryStart, which finds the
 * executable, launches it and waits on the running flag. Dispose unregisters the waits before
 * closing the handles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Eldatix.CD.Platform
{
    public sealed class CDDevelopmentHost : IDisposable
    {
        /// <summary>
        /// Created without initial ownership, so constructing an instance never blocks or takes the
        /// mutex; only AcquireMutex tries to own it.
        /// </summary>
        readonly Mutex _mutex;
        /// <summary>
        /// Auto-reset, so each signal wakes the registered wait once and clears itself, and several
        /// Sets made before the callback runs collapse into one raise.
        /// </summary>
        readonly EventWaitHandle _launchAttempt;
        readonly EventWaitHandle _startEnvironment;
        /// <summary>
        /// Manual-reset, so once set it stays signaled for every WaitForRunning caller in any
        /// process until SetRunning(false).
        /// </summary>
        readonly EventWaitHandle _running;
        /// <summary>
        /// Non-null once EnableRaisingEvents has run, which that method uses to refuse a second
        /// registration.
        /// </summary>
        RegisteredWaitHandle _launchAttemptWait;
        RegisteredWaitHandle _startEnvironmentWait;

        public const string AppUserModelId = "Eldatix.CD.DevelopmentHost.1.0.0";

        public event EventHandler SecondInstanceLaunchAttempted;
        public event EventHandler StartEnvironmentRequested;

        public CDDevelopmentHost()
        {
            // Opening an existing named event keeps its current state, and the false initial state
            // applies only when this call creates it, which lets TryStart see a host's running
            // flag.
            _launchAttempt = new EventWaitHandle(false, EventResetMode.AutoReset, @"Eldatix.CD.DevelopmentHost-LaunchAttempt");
            _startEnvironment = new EventWaitHandle(false, EventResetMode.AutoReset, @"Eldatix.CD.DevelopmentHost-StartEnvironment");
            _running = new EventWaitHandle(false, EventResetMode.ManualReset, @"Eldatix.CD.DevelopmentHost-Running");
            _mutex = new Mutex(false, @"Eldatix.CD.DevelopmentHost");
        }

        public void EnableRaisingEvents()
        {
            if (_launchAttemptWait != null)
                throw new InvalidOperationException();
            if (_startEnvironmentWait != null)
                throw new InvalidOperationException();

            // A timeout of -1 waits forever, and false for execute-once keeps the registration
            // alive for every later signal; the handle itself is passed as state so OnEventSet can
            // tell the two events apart.
            _launchAttemptWait = ThreadPool.RegisterWaitForSingleObject(_launchAttempt, OnEventSet, _launchAttempt, -1, false);
            _startEnvironmentWait = ThreadPool.RegisterWaitForSingleObject(_startEnvironment, OnEventSet, _startEnvironment, -1, false);
        }

        /// <summary>
        /// A zero timeout only tests the mutex: false at once if another thread or process owns it.
        /// </summary>
        public bool AcquireMutex() => _mutex.WaitOne(TimeSpan.Zero);

        public void NotifyStartEnvironment() => _startEnvironment.Set();
        public void NotifySecondInstanceLaunch() => _launchAttempt.Set();

        public bool WaitForRunning(TimeSpan timeout) => _running.WaitOne(timeout);
        public void SetRunning(bool value)
        {
            if (value)
                _running.Set();
            else
                _running.Reset();
        }

        public void Dispose()
        {
            // Null-conditional because EnableRaisingEvents may never have been called;
            // unregistering first stops the thread pool waiting on handles that are closed below.
            _launchAttemptWait?.Unregister(_launchAttempt);
            _startEnvironmentWait?.Unregister(_startEnvironment);

            _launchAttempt.Dispose();
            _startEnvironment.Dispose();
            _running.Dispose();
            _mutex.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so subscribers are invoked there; timedout stays false
        /// because the waits never time out.
        /// </summary>
        void OnEventSet(object state, bool timedout)
        {
            if (state == _launchAttempt)
                SecondInstanceLaunchAttempted?.Invoke(this, EventArgs.Empty);
            else if (state == _startEnvironment)
                StartEnvironmentRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Example: with a 10-second timeout and a host that sets its running flag after 3 seconds,
        /// this returns Started; if the flag was already set it returns AlreadyRunning without
        /// launching anything.
        /// </summary>
        public static CDDevelopmentHostStatus TryStart(TimeSpan timeout)
        {
            var fileName = ExecutableFileName;
            if (fileName == null)
                return CDDevelopmentHostStatus.NotInstalled;

            using (var instance = new CDDevelopmentHost())
            {
                if (instance.WaitForRunning(TimeSpan.Zero))
                    return CDDevelopmentHostStatus.AlreadyRunning;

                try
                {
                    // Disposing the Process object only releases its handle; the launched process
                    // keeps running.
                    using (Process.Start(fileName, @"-EnsureEnvironmentRunning -HideEnvironmentConsole"))
                    { }
                    if (instance.WaitForRunning(timeout))
                        return CDDevelopmentHostStatus.Started;
                    return CDDevelopmentHostStatus.TimedOut;
                }
                catch
                {
                    // Any failure to launch or wait is reported as NotInstalled rather than
                    // thrown.
                    return CDDevelopmentHostStatus.NotInstalled;
                }
            }
        }

        /// <summary>
        /// Null when neither location holds an existing file, which TryStart reports as
        /// NotInstalled.
        /// </summary>
        public static string ExecutableFileName
        {
            get
            {
                string path;

                // The explicit variable wins only if its file exists. Otherwise the SDK layout is
                // tried: Sdk "D:\Sdk" gives
                // "D:\Sdk\v1.0\DevelopmentHost\Eldatix.CD.DevelopmentHost.exe".
                path = CDEnvVar.DevelopmentHost;
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    return path;

                path = CDEnvVar.Sdk;
                if (string.IsNullOrWhiteSpace(path))
                    return null;
                path = Path.Combine(path, @"v1.0\DevelopmentHost\Eldatix.CD.DevelopmentHost.exe");
                if (!File.Exists(path))
                    return null;

                return path;
            }
        }

        public static string DisplayName => @"Eldatix CD Development Host";
    }

    /// <summary>
    /// The results TryStart can return.
    /// </summary>
    public enum CDDevelopmentHostStatus
    {
        NotInstalled,
        AlreadyRunning,
        Started,
        TimedOut
    }
}
