/*
 * Keeps a SignalR hub client connection alive. Derived classes build the HubConnection and proxy
 * in the OnInitialize hooks, and ConnectAsync wires up the connection events and starts it. A
 * long-running background loop periodically calls a health-check method on the hub, passing the
 * time the last message was received. If the hub answers false, the connection is rebuilt at once;
 * thrown errors, timeouts or a non-connected state are counted, and the connection is rebuilt only
 * after five of them in a row. A Closed event separately schedules a plain restart of the same
 * connection after ReconnectDelay, and Dispose cancels the loop and stops the connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Notifications.Client
{
    /// <summary>
    /// Base class to open the connection to the server hub, register for client methods and handle connection events.
    /// </summary>
    public abstract class HubListenerBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Updated on every received message and on each (re)start, and sent to the hub as the
        /// argument of the health-check call.
        /// </summary>
        private DateTime                      _lastObservedEventTime;
        /// <summary>
        /// Counts consecutive failed health checks; a successful call or a rebuild of the
        /// connection sets it back to zero.
        /// </summary>
        private int                           _unsuccessfulHealthCheckCount;
        private Task                          _healthCheckHandlerTask;
        private CancellationTokenSource       _healthCheckHandlerToken;
        /// <summary>
        /// Time of the last attempt to start the health-check handler; while it is less than 30
        /// minutes old, EnsureHealthCheckHandler returns at once, and it is cleared when the
        /// handler ends.
        /// </summary>
        private DateTime?                     _ensuringHealthCheckHandler;
        /// <summary>
        /// Guards only the read and write of the timestamp gate, because connection events and the
        /// background loop can call EnsureHealthCheckHandler concurrently.
        /// </summary>
        private readonly object               _ensuringHealthCheckHandlerLock = new object();

        protected string                      _hubAddress;
        /// <summary>
        /// Name of the hub method invoked with the last observed event time; it must return a bool,
        /// where false means the hub wants a reconnect.
        /// </summary>
        protected string                      _hubHealthCheckMethodName;
        protected HubConnection               _hubConnection;
        protected IHubProxy                   _hubProxy;

        #endregion


        #region Events

        public event EventHandler ConnectionLost;
        public event EventHandler Connecting;
        public event EventHandler Connected;

        #endregion


        #region Constructors

        /// <summary>
        /// Only stores the settings; nothing is created or connected until ConnectAsync is called.
        /// </summary>
        protected HubListenerBase(string hubAddress, string hubHealthCheckMethodName = "HealthCheck")
        {
            _hubAddress               = hubAddress;
            _hubHealthCheckMethodName = hubHealthCheckMethodName;
        }

        #endregion


        #region Properties

        public bool IsConnected
        {
            get
            {
                // Null-conditional so that a listener with no connection yet reports false instead
                // of throwing.
                return _hubConnection?.State == ConnectionState.Connected;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// The order matters: the connection and proxy must exist before the health-check loop and
        /// Connecting observers run, and Start is the last step so that events raised during
        /// connecting find their handlers attached.
        /// </summary>
        public virtual Task ConnectAsync()
        {
            InitializeHubConnection();
            InitializeHubProxy();

            _lastObservedEventTime = DateTime.UtcNow;

            // The handler waits 5 to 9 minutes before its first check, so the connection has time
            // to start before it is checked.
            EnsureHealthCheckHandler();

            OnConnecting();

            return _hubConnection.Start();
        }

        #endregion


        #region Internal Methods


        private void InitializeHubConnection()
        {
            OnInitializeHubConnection();

            // Throws when the derived class did not assign _hubConnection in its hook, since every
            // following line uses it.
            if (_hubConnection == null)
            {
                throw new InvalidOperationException(
                    $"HubConnection instance was not created in {nameof(OnInitializeHubConnection)} function.");
            }

            // Set a web proxy if available.
            _hubConnection.Proxy             = WebProxyFactory.Create();

            // These handlers are detached again in UnsetHubConnection; both lists must be kept in
            // step, or a disposed connection keeps calling into this instance.
            _hubConnection.Closed           += HubConnectionClosedEventHandler;
            _hubConnection.StateChanged     += HubConnectionStateChangedEventHandler;

            _hubConnection.ConnectionSlow   += HubConnectionConnectionSlowEventHandler;
            _hubConnection.Error            += HubConnectionErrorEventHandler;

            _hubConnection.Received         += HubConnectionReceivedEventHandler;

            _hubConnection.TraceLevel       = LoggingSettings.Instance.GetSignalRHubClientTraceLevel();
        }

        /// <summary>
        /// Detaching before the connection is stopped keeps the Closed handler from scheduling a
        /// delayed restart for a connection that is being dropped on purpose.
        /// </summary>
        private void UnsetHubConnection()
        {
            if (_hubConnection != null)
            {
                _hubConnection.Received      -= HubConnectionReceivedEventHandler;

                _hubConnection.Closed        -= HubConnectionClosedEventHandler;
                _hubConnection.StateChanged  -= HubConnectionStateChangedEventHandler;

                _hubConnection.ConnectionSlow-= HubConnectionConnectionSlowEventHandler;
                _hubConnection.Error         -= HubConnectionErrorEventHandler;
            }

            OnUnsetHubConnection();
        }

        private void InitializeHubProxy()
        {
            OnInitializeHubProxy();
        }

        private void UnsetHubProxy()
        {
            OnUnsetHubProxy();
        }

        protected void EnsureHealthCheckHandler()
        {
            lock (_ensuringHealthCheckHandlerLock)
            {
                // With a gate set 10 minutes ago, 10 + 30 > 10 holds and the call returns; with no
                // gate, the null comparison is false and the check goes on.
                if (_ensuringHealthCheckHandler?.AddMinutes(30.0) > DateTime.UtcNow)
                    return;

                _ensuringHealthCheckHandler = DateTime.UtcNow;
            }

            // A new handler is started only when no usable one exists; the gate then stays set
            // until the handler's finally clears it, so calls in the meantime return early.
            if (_healthCheckHandlerTask == null     || _healthCheckHandlerTask.IsCompleted         ||
                _healthCheckHandlerTask.IsFaulted   || _healthCheckHandlerTask.IsCanceled          ||
                _healthCheckHandlerToken == null    || _healthCheckHandlerToken.IsCancellationRequested )
            {
                _healthCheckHandlerToken = new CancellationTokenSource();
                _healthCheckHandlerTask  = Task.Factory.StartNew(() =>
                {
                    OnHeathCheckHandlerStarting();
                    try
                    {
                        // Run heath check at a random interval between 5 and 10 minutes.
                        // Do not run health check immediately since the hub connection just went through potential reconnection process.
                        var interval = TimeSpan.FromMinutes(Random.Next(5, 10));

                        // Only cancellation ends this loop; other exceptions from a round are
                        // swallowed so the next interval still runs. Random.Next excludes its
                        // upper bound, so the interval is a whole 5 to 9 minutes, fixed for this
                        // handler's lifetime.
                        while (!_healthCheckHandlerToken.IsCancellationRequested)
                        {
                            try
                            {
                              #pragma warning disable 4014
                                // Wait blocks only until the async lambda returns its task, so the
                                // parts of the health check after its first await can still be
                                // running when the next delay starts.
                                Task.Delay(interval, _healthCheckHandlerToken.Token).ContinueWith(async task =>
                                {
                                    await UpdateHubAboutLastObservedEventAsync();
                                }, _healthCheckHandlerToken.Token).Wait();
                              #pragma warning restore 4014
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        // Cancelling, clearing the task and clearing the gate lets the next
                        // EnsureHealthCheckHandler call start a fresh handler.
                        _healthCheckHandlerToken.Cancel();
                        _healthCheckHandlerTask      = null;
                        _ensuringHealthCheckHandler = null;
                        OnHeathCheckHandlerEnded();
                    }

                }, _healthCheckHandlerToken.Token, 
                TaskCreationOptions.LongRunning, TaskScheduler.Default);

                // Returns without clearing the gate, so it stays set while the new handler runs.
                return;
            }

            // Reset flag.
            _ensuringHealthCheckHandler = null;
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Any received message counts as proof of life and is reported to the hub at the next
        /// health check.
        /// </summary>
        private void HubConnectionReceivedEventHandler(string e)
        {
            _lastObservedEventTime = DateTime.UtcNow;

            EnsureHealthCheckHandler();
        }

        private void HubConnectionConnectionSlowEventHandler()
        {
            OnHubConnectionConnectionSlow();

            EnsureHealthCheckHandler();
        }

        private void HubConnectionErrorEventHandler(Exception exception)
        {
            OnHubConnectionError(exception);
        }

        /// <summary>
        /// Both Connected and Disconnected transitions make sure a handler is running, so an ended
        /// loop is restarted after reconnects and drops.
        /// </summary>
        private void HubConnectionStateChangedEventHandler(StateChange stateChange)
        {
            // Call event handler.
            OnHubConnectionStateChanged(stateChange);

            if (stateChange.NewState == ConnectionState.Connected)
            {
                OnConnected();

                EnsureHealthCheckHandler();

                return;
            }
            
            if (stateChange.NewState == ConnectionState.Disconnected)
            {
                EnsureHealthCheckHandler();

                return;
            }
        }

        #endregion

        #region Hub connection manager logic

        private readonly static Random Random               = new Random();

        /// <summary>
        /// Wait used by the Closed handler before restarting the same connection.
        /// </summary>
        public  readonly static TimeSpan ReconnectDelay     = TimeSpan.FromSeconds(30.0);

        private async Task UpdateHubAboutLastObservedEventAsync()
        {
            if (_healthCheckHandlerToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                OnBeforeHealthCheck();

                // Perform heath check.
                var success = false;
                // A connection that is not Connected is treated like a failed call and counted
                // toward the five-failure limit.
                if (_hubConnection?.State == ConnectionState.Connected)
                {
                    var task = _hubProxy.Invoke<bool>(_hubHealthCheckMethodName, _lastObservedEventTime);

                    // The call gets 10 seconds; if the delay wins, the TimeoutException is counted
                    // as a failure by the catch below.
                    if (await Task.WhenAny(task, Task.Delay(10000)) == task)
                    {
                        success = task.Result;
                    }
                    else
                    {
                        throw new TimeoutException($"{_hubHealthCheckMethodName} did not finish within timeout period.");
                    }
                }
                else
                {
                    // Hub connection is not in the state that allowed to execute health check.
                    // In this case, treat it as a failure and let the failure handling reconnect the hub.
                    throw new InvalidOperationException(
                        $"{_hubHealthCheckMethodName} cannot be executed when hub connection is in state: '{_hubConnection?.State}'");
                }

                // Reset failure counter.
                _unsuccessfulHealthCheckCount = 0;

                // Health check call completed.
                OnHealthCheck(success);

                // A completed call that returns false skips the counter and forces an immediate
                // rebuild.
                if (!success)
                {
                    // Health check call completed, but the hub reported a failure, need reconnect.
                    await ProcessHealthCheckFailureAsync(true);
                }
            }
            catch (Exception ex)
            {
                // For example, the fifth consecutive failure raises the count to 5, which passes
                // the greater-than-4 check in ProcessHealthCheckFailureAsync and triggers a
                // rebuild.
                _unsuccessfulHealthCheckCount++;

                OnHealthCheck(false, ex, _unsuccessfulHealthCheckCount);

                await ProcessHealthCheckFailureAsync();
            }
        }

        private async Task ProcessHealthCheckFailureAsync(bool immediateRestart = false)
        {
            if (_healthCheckHandlerToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                // The counter is reset before reconnecting, so a rebuild that fails to start needs
                // another five failures before it is retried.
                if (immediateRestart || _unsuccessfulHealthCheckCount > 4)
                {
                    // Reset failure counter.
                    _unsuccessfulHealthCheckCount = 0;

                    // Reconnect.
                    ReinitializeHubConnection();

                    // Connect.
                    await StartHubConnectionAsync(_healthCheckHandlerToken.Token);
                }
            }
            catch (Exception ex)
            {
                NotificationEventSource.Log.Failure(ex);
            }
        }


        /// <summary>
        /// Detaches the handlers and drops the old connection before asking the derived class for
        /// new ones; errors while stopping are only logged, and the fields are nulled either way so
        /// the null check in InitializeHubConnection applies to the new instance.
        /// </summary>
        private void ReinitializeHubConnection()
        {
            // Dispose existing.
            try
            {
                UnsetHubProxy();
                UnsetHubConnection();
                _hubConnection.Stop();
                _hubConnection.Dispose();
            }
            catch (Exception ex)
            {
                NotificationEventSource.Log.Failure(ex);
            }
            finally
            {
                _hubProxy      = null;
                _hubConnection = null;
            }

            // Reinitialize.
            InitializeHubConnection();
            InitializeHubProxy();
        }

        /// <summary>
        /// Returns false on cancellation or any start error and true otherwise, including when
        /// there is no connection; start failures are left for later health checks to detect.
        /// </summary>
        private async Task<bool> StartHubConnectionAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                if (_hubConnection != null)
                {
                    _lastObservedEventTime = DateTime.UtcNow;

                    OnConnecting();

                    await _hubConnection.Start().ConfigureAwait(false);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Restarts the same connection instance without rebuilding it, using
        /// CancellationToken.None so the restart is not tied to the health-check handler's token.
        /// </summary>
        private void HubConnectionClosedEventHandler()
        {
            OnConnectionLost();

            // Reconnect with a delay.
            Task.Delay(ReconnectDelay).ContinueWith(async _ =>
            {
                await StartHubConnectionAsync(CancellationToken.None);
            });
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Derived classes must assign _hubConnection here; the base class throws otherwise.
        /// </summary>
        protected virtual void OnInitializeHubConnection()
        {
        }

        protected virtual void OnInitializeHubProxy()
        {
        }

        protected virtual void OnUnsetHubConnection()
        {
        }

        protected virtual void OnUnsetHubProxy()
        {
        }

        protected virtual void OnHubConnectionStateChanged(StateChange stateChange)
        {
        }

        protected virtual void OnHubConnectionError(Exception ex)
        {
        }

        protected virtual void OnHubConnectionConnectionSlow()
        {
        }

        protected virtual void OnHeathCheckHandlerStarting()
        {
        }

        protected virtual void OnHeathCheckHandlerEnded()
        {
        }

        protected virtual void OnBeforeHealthCheck()
        {
        }

        /// <summary>
        /// unsuccessfulCount carries the consecutive failure count for thrown failures and stays 0
        /// when the call completed.
        /// </summary>
        protected virtual void OnHealthCheck(bool success, Exception exception = null, int unsuccessfulCount = 0)
        {
        }

        protected virtual void OnConnectionLost()
        {
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnConnecting()
        {
            Connecting?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnConnected()
        {
            Connected?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region IDisposable implementation.
        public virtual void Dispose()
        {
            // Handlers are detached first so that stopping the connection does not raise Closed
            // and schedule a restart; Stop is limited to one second.
            UnsetHubConnection();

            _healthCheckHandlerToken?.Cancel();
            _healthCheckHandlerTask = null;

            _hubConnection?.Stop(TimeSpan.FromSeconds(1.0));
            _hubConnection?.Dispose();
        }
        #endregion
       
    }
}
