/*
 * Drives one module's lifecycle from the host side. Reported statuses enter UpdateStatus, which
 * checks the transition, arms or clears the watchdog, and on Initialized asks the module to start
 * over its service client. Calls to the module (Start, Stop, Ping, status notices) run on
 * long-running tasks whose errors end in Fault, which moves the module to Failed and may schedule
 * a delayed restart through the subclass's StartHost. StartAsync and StopAsync hand out completion
 * sources that UpdateStatus settles. OpenModuleServiceClient must run after Registration is set
 * and before the module reports Initialized, since the workers use the client it creates.
 */
using System;
using System.Threading.Tasks;
using Eldatix.CD.Configuration;
using Eldatix.CD.Environment.Contracts;

namespace Eldatix.CD.Environment.HostApp
{
    /// <summary>
    /// Base for one hosted module. It tracks status through a fixed sequence (None or
    /// Faulted, then Initialized, Starting, Started, Stopping, Stopped). Any other transition
    /// faults the module. Every change runs under _syncRoot.
    /// </summary>
    internal abstract class Module
    {
        /// <summary>
        /// Timeouts is assigned before the watchdog is created. When no timeouts are passed, they
        /// are derived from the environment settings.
        /// </summary>
        protected Module( EnvironmentHost host, string name, ModuleTimeouts timeouts = null )
        {
            if ( host == null )
                throw new ArgumentNullException( nameof( host ) );
            if ( name == null )
                throw new ArgumentNullException( nameof( name ) );

            this.Name = name;
            this.EnvironmentInfo = host.EnvironmentInfo;
            this.PingPeriod = this.EnvironmentInfo.ModulePingPeriod;
            this.DelayBetweenRestarts = this.EnvironmentInfo.ModuleRestartDelay;
            this.MaxRestartCount = this.EnvironmentInfo.ModuleRestartCount;

            this.Timeouts = timeouts ?? new ModuleTimeouts( this.EnvironmentInfo );
            this.Watchdog = new ModuleWatchdog( this );
        }

        public CDEnvironmentInfo EnvironmentInfo { get; }

        public string Name { get; }

        public TimeSpan PingPeriod { get; }

        public int MaxRestartCount { get; }

        public TimeSpan DelayBetweenRestarts { get; }

        public ModuleRegistration Registration { get; set; }

        public int RestartCount { get; private set; }

        public Exception FaultReason { get; private set; }

        public ModuleStatus Status { get; private set; }

        public event EventHandler StatusChanged;

        /// <summary>
        /// Each branch allows exactly one transition and runs under the lock. StatusChanged is
        /// raised only after the lock is released.
        /// </summary>
        public void UpdateStatus( ModuleStatus value )
        {
            lock ( this._syncRoot )
            {
                Log.ModuleStateChanged( this.Name, this.Status.ToString(), value.ToString() );

                if ( value == ModuleStatus.Failed )
                {
                    if ( this.Status == ModuleStatus.Failed )
                    {
                        // Dupe, it'll happen sometimes.
                        return;
                    }

                    // Every distinct failure counts, including the first. With MaxRestartCount 3,
                    // the first two failures schedule restarts and the third leaves the module
                    // Failed; with 0, it never restarts.
                    this.RestartCount++;

                    this.Status = value;
                    this.Watchdog.ClearTimeout();
                    this.Watchdog.StopPinging();

                    // The subclass hook runs under the lock, after pinging stops and before any
                    // waiters are released.
                    this.OnFaulted();

                    // Releases anyone waiting in StartAsync and makes StopAsync resolve to the
                    // fault reason. TrySetResult ignores a source that is already completed.
                    this.StartTcs.TrySetResult( null );
                    this.StopTcs.TrySetResult( this.FaultReason );

                    if ( this.RestartCount >= this.MaxRestartCount )
                    {
                        Log.ModuleRestartMaxCountExceeded( this.Name, this.RestartCount, this.MaxRestartCount );
                    }
                    else if ( !this.IsShuttingDown && this.CanRestart )
                    {
                        // Faulted, unlike Failed, lets the next Initialized report restart the
                        // cycle.
                        this.Status = ModuleStatus.Faulted;

                        // The delayed restart runs off the lock. IsShuttingDown is checked again
                        // before StartHost is called.
                        Task.Run( async () => {
                            await Task.Delay( this.DelayBetweenRestarts );

                            lock ( this._syncRoot )
                            {
                                if ( this.IsShuttingDown )
                                    return;
                            }

                            this.StartHost();
                        } );

                        Log.ModuleRestartScheduled( this.Name, this.RestartCount, this.DelayBetweenRestarts.ToString() );
                    }
                }
                else if ( ( this.Status == ModuleStatus.None || this.Status == ModuleStatus.Faulted ) &&
                          value == ModuleStatus.Initialized )
                {
                    // From None or Faulted, Initialized immediately asks the module to start.
                    this.Status = value;
                    this.RequestStart();
                }
                else if ( this.Status == ModuleStatus.Initialized && value == ModuleStatus.Starting )
                {
                    this.Status = value;
                    // The module must now report Started within the Started timeout.
                    this.Watchdog.ExpectStatusIn( this.Timeouts.Started, ModuleStatus.Started );
                }
                else if ( this.Status == ModuleStatus.Starting && value == ModuleStatus.Started )
                {
                    this.Status = value;
                    this.Watchdog.ClearTimeout();

                    // Completes StartAsync only on the first Started; a later restart finds the
                    // source already completed.
                    this.StartTcs.TrySetResult( null );
                }
                else if ( this.Status == ModuleStatus.Started && value == ModuleStatus.Stopping )
                {
                    this.Status = value;
                    // Pinging and process watching end here, and the module must then report
                    // Stopped within the Stopped timeout.
                    this.Watchdog.StopPinging();
                    this.Watchdog.StopWatchingProcess();
                    this.Watchdog.ExpectStatusIn( this.Timeouts.Stopped, ModuleStatus.Stopped );
                }
                else if ( this.Status == ModuleStatus.Stopping && value == ModuleStatus.Stopped )
                {
                    this.Status = value;
                    this.Watchdog.ClearTimeout();

                    this.StopTcs.TrySetResult( null );
                }
                else
                {
                    // Unexpected status. Panic!
                    var exception = new InvalidOperationException(
                        $"Module {this.Name} attempted invalid status change " +
                        $"from {this.Status} to {value}.".ToString() );

                    // Fault re-enters this method under the same lock, since Monitor locks are
                    // reentrant. The module is left Failed before the exception reaches the
                    // caller.
                    this.Fault( exception );
                    throw exception;
                }
            }

            this.OnStatusChanged( EventArgs.Empty );
        }

        private void OnStatusChanged( EventArgs e )
        {
            this.StatusChanged?.Invoke( this, e );
        }

        /// <summary>
        /// The base StartHost throws NotSupportedException, so only subclasses that override it can
        /// be started. The returned task also completes if the module fails.
        /// </summary>
        public Task StartAsync()
        {
            this.StartHost();

            return this.StartTcs.Task;
        }

        public void OpenModuleServiceClient()
        {
            // Registration supplies the endpoint. When a debugger is attached to the module,
            // pinging is not started.
            if ( this.Registration == null )
                throw new InvalidOperationException( "Module hasn't registered itself yet." );

            this.Client = new ModuleServiceClient(
                this.Registration.EndpointId,
                this.Registration.DebuggerAttached );

            if ( !this.Registration.DebuggerAttached )
            {
                this.Watchdog.StartPinging();
            }
        }

        /// <summary>
        /// Only the first call sends Stop. Later calls return the same task, which yields null
        /// after a clean stop or the fault reason after a failure.
        /// </summary>
        public Task<Exception> StopAsync()
        {
            lock ( this._syncRoot )
            {
                if ( !this.IsShuttingDown )
                {
                    // This flag is never cleared, so the module is never restarted after a stop is
                    // requested.
                    this.IsShuttingDown = true;
                    this.RequestStop();
                }

                return this.StopTcs.Task;
            }
        }

        protected virtual void OnFaulted()
        {
        }

        protected virtual void StartHost()
        {
            throw new NotSupportedException( $"{this.GetType().Name} cannot be started" );
        }

        internal void NotifyModuleStatusChanged( string moduleName, bool isReady )
        {
            // Only a Started module is told about other modules' status, and the call runs off the
            // caller's thread.
            if ( this.Status != ModuleStatus.Started )
                return;
            StartNewLongRunningTask( () => this.NotifyModuleStatusChangedWorker( moduleName, isReady ) );
        }

        protected ModuleWatchdog Watchdog { get; }

        internal void Ping()
        {
            if ( this.Status != ModuleStatus.Started )
                return;
            StartNewLongRunningTask( this.PingWorker );
        }

        internal void Fault( Exception reason )
        {
            lock ( this._syncRoot )
            {
                Log.ModuleFaulted( this.Name, reason.ToString() );
                // FaultReason is set before Failed is applied, so StopAsync receives it. On a
                // duplicate failure the reason is still replaced even though the status change is
                // skipped.
                this.FaultReason = reason;
                this.UpdateStatus( ModuleStatus.Failed );
            }
        }

        internal void ExpectInitialized()
        {
            this.Watchdog.ExpectStatusIn( this.Timeouts.Initialized, ModuleStatus.Initialized );
        }

        private Task PingWorker()
        {
            try
            {
                this.Client.Ping();
            }
            catch ( Exception exception )
            {
                // A failed ping faults only a module that is still Started, so errors during a
                // stop or after a fault are dropped.
                if ( this.Status == ModuleStatus.Started )
                {
                    this.Fault( new Exception( "Ping failed.", exception ) );
                }
            }

            return Task.CompletedTask;
        }

        private Task NotifyModuleStatusChangedWorker( string moduleName, bool isReady )
        {
            try
            {
                this.Client.ModuleStatusChanged( moduleName, isReady );
            }
            catch ( Exception exception )
            {
                // Unlike a failed ping, a failed notice faults the module whatever its status.
                this.Fault( new Exception( "NotifyModuleStatusChanged failed.", exception ) );
            }

            return Task.CompletedTask;
        }

        private void RequestStart()
        {
            // The watchdog is armed before the request is sent, so the module must confirm with
            // Starting within the Starting timeout.
            this.Watchdog.ExpectStatusIn( this.Timeouts.Starting, ModuleStatus.Starting );

            StartNewLongRunningTask( this.RequestStartWorker );
        }

        private Task RequestStartWorker()
        {
            try
            {
                Log.ModuleStartRequesting( this.Name );
                this.Client.Start();
                Log.ModuleStartRequested( this.Name );
            }
            catch ( Exception exception )
            {
                Log.ModuleStartingFailed( this.Name, exception.ToString() );
                this.Fault( exception );
            }

            return Task.CompletedTask;
        }

        private void RequestStop()
        {
            // As with starting, the module must confirm with Stopping within the Stopping timeout.
            this.Watchdog.ExpectStatusIn( this.Timeouts.Stopping, ModuleStatus.Stopping );

            StartNewLongRunningTask( this.RequestStopWorker );
        }

        private Task RequestStopWorker()
        {
            try
            {
                this.Client.Stop();
            }
            catch ( Exception exception )
            {
                // Mono closes the module's service host before the reply to Stop is sent, so there
                // the call fails although the module has already reported Stopped.
                if ( HostingBinding.UseTcp && this.Status == ModuleStatus.Stopped )
                    return Task.CompletedTask;

                Log.ModuleStoppingFailed( this.Name, exception.ToString() );
                this.Fault( exception );
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// This stays false unless a subclass sets it, so the base class alone never schedules a
        /// restart.
        /// </summary>
        protected bool CanRestart { get; set; }

        protected static void StartNewLongRunningTask( Action action )
        {
            Task.Factory.StartNew( action, TaskCreationOptions.LongRunning );
        }

        /// <summary>
        /// The returned task is discarded, so each worker catches its own exceptions and reports
        /// them through Fault.
        /// </summary>
        protected static void StartNewLongRunningTask( Func<Task> action )
        {
            Task.Factory.StartNew( action, TaskCreationOptions.LongRunning );
        }

        private readonly object               _syncRoot = new object();
        /// <summary>
        /// Both sources live for the module's whole life. StartTcs completes with null on Started
        /// or on failure; StopTcs completes with null on Stopped or with FaultReason on failure.
        /// </summary>
        private TaskCompletionSource<object>  StartTcs { get; } = new TaskCompletionSource<object>();
        private TaskCompletionSource<Exception> StopTcs { get; } = new TaskCompletionSource<Exception>();

        private bool IsShuttingDown { get; set; }
        private ModuleServiceClient Client { get; set; }
        private ModuleTimeouts Timeouts { get; }

        protected static EnvironmentHostEventSource Log
        {
            get { return EnvironmentHostEventSource.Log; }
        }
    }

}
