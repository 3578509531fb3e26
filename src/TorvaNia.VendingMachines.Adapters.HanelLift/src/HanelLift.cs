using System;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket;
using TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams;

namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    /// <summary>
    /// Hanel lift implementation of a vending machine internal command handler.
    /// </summary>
    internal class HanelLift : IDisposable
    {
        public const int DefaultPortNo = 2200;
        private ControlSocketRegistration _controlSocketRegistration;
        private ControlEventHandler _controlEventHandler;
        private EventHandlerRequestContext _requestContext;
        /// <summary>
        /// Three retries after the first attempt, four calls in total.
        /// </summary>
        private const int _maxRequestRetries = 3;
        /// <summary>
        /// The default value has both fields null. It is returned on cancellation or when retries
        /// are exhausted.
        /// </summary>
        public struct TelegramStatusAndResponse
        {
            public TelegramStatus Status;
            public TelegramResponse Response;
        }

        private class EventHandlerRequestContext
        {
            public EventHandlerRequestContext(CancellationToken linkToken)
            {
                // Status and response use separate sources so each can be signalled on its own.
                // Cancelling the caller's token signals both.
                StatusTokenSource = CancellationTokenSource.CreateLinkedTokenSource(linkToken);
                ResponseTokenSource = CancellationTokenSource.CreateLinkedTokenSource(linkToken);
            }

            public string RequestId { get; set; }
            public Action<TelegramInfo> InfoHandler { get; set; }
            public CancellationTokenSource ResponseTokenSource { get; }
            public TelegramResponse Response { get; set; }
            public CancellationTokenSource StatusTokenSource { get; }
            public TelegramStatus Status { get; set; }
        }

        public HanelLift()
        {
            // The logger lives on the shared ControlSocketHandler, so the most recently
            // constructed instance receives all of its log output.
            ControlSocketHandler.Logger = (level, message) => this.LogInfo(message);
        }

        /// <summary>
        /// Indicate if ConfirmCancel has been confirmed from SFI
        /// </summary>
        public bool IsConfirmed { get; set; }

        /// <summary>
        /// IP-address
        /// </summary>
        public string IPAddress { get; set; }
        
        /// <summary>
        /// The port number
        /// </summary>
        public int? PortNo { get; set; }

        /// <summary>
        /// Lift number
        /// </summary>
        public string LiftNo { get; set; }
        
        /// <summary>
        /// Access point number
        /// </summary>
        public short AccessPointNo { get; set; }

        /// <summary>
        /// Gets the socket id.
        /// </summary>
        /// <value>
        /// The socket id.
        /// </value>
        public string SocketId => _controlSocketRegistration?.SocketId;

        protected string GetName => "HanelLift";

        protected virtual void LogInfo(string message)
        {
            VendingMachinesEventSource.Log.Info(message);
        }

        /// <summary>
        /// Registers the event handler.
        /// </summary>
        public void RegisterEventHandler()
        {
            // The previous registration is removed before registering again, so repeated calls
            // keep a single registration for this instance.
            ControlSocketHandler.Instance.Unregister(_controlSocketRegistration);
            // A null PortNo falls back to 2200.
            _controlSocketRegistration = ControlSocketHandler.Instance.Register(IPAddress, PortNo ?? DefaultPortNo, LiftNo, AccessPointNo, ControlEventHandler);
            _controlEventHandler = ControlSocketHandler.Instance.GetOrAddHandler(_controlSocketRegistration);
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <returns>
        /// Read the status of the lift.
        /// </returns>
        public TelegramResponseStatus GetStatus(bool waitForInitialization = true, CancellationToken token = default(CancellationToken))
        {
            // Only GetStatus and GetStatusLiftFeatures wait for initialization by default.
            return GetCommandStatusAndResponse(builder => builder.ReadStatus(LiftNo, AccessPointNo), null, waitForInitialization, token).ToStatus();
        }

        /// <summary>
        /// Gets the lift features.
        /// </summary>
        /// <returns>
        /// Read the lift features.
        /// </returns>
        public TelegramResponseStatusLiftFeatures GetStatusLiftFeatures(bool waitForInitialization = true, CancellationToken token = default(CancellationToken))
        {
            return GetCommandStatusAndResponse(builder => builder.ReadStatusLiftFeatures(LiftNo, AccessPointNo), null, waitForInitialization, token).ToStatusLiftFeatures();
        }

        /// <summary>
        /// Gets the shelf.
        /// </summary>
        /// <param name="shelf">The shelf.</param>
        /// <param name="shelfCompartmentsWidth">Width of the shelf compartments.</param>
        /// <param name="shelfCompartmentsDepth">The shelf compartments depth.</param>
        /// <param name="compartmentX">The compartment x.</param>
        /// <param name="compartmentY">The compartment y.</param>
        /// <param name="compartmentWidth">Width of the compartment.</param>
        /// <param name="compartmentDepth">The compartment depth.</param>
        /// <param name="text1">The text1.</param>
        /// <param name="text2">The text2.</param>
        /// <param name="text3">The text3.</param>
        /// <param name="text4">The text4.</param>
        /// <param name="additionalTelegramAction">The device attention action.</param>
        /// <param name="mid_x">The X position of the light from the origin, in millimeters.</param>
        /// <param name="mid_y">The Y position of the light from the origin, in millimeters.</param>
        /// <returns></returns>
        public TelegramStatusAndResponse GetShelf(
            int shelf,
            short? shelfCompartmentsWidth = null,
            short? shelfCompartmentsDepth = null,
            short? compartmentX = null,
            short? compartmentY = null,
            short? compartmentWidth = null,
            short? compartmentDepth = null,
            string text1 = null,
            string text2 = null,
            string text3 = null,
            string text4 = null,
            Action<TelegramInfo> additionalTelegramAction = null,
            short? mid_x = null,
            short? mid_y = null,
            CancellationToken token = default(CancellationToken))
        {
            return GetCommandStatusAndResponse(
                builder => builder.GetShelf(
                    LiftNo,
                    AccessPointNo,
                    (short)shelf,
                    shelfCompartmentsWidth,
                    shelfCompartmentsDepth,
                    compartmentX == 0 ? 1 : compartmentX, // workaround to get the lift to accept compartment 0
                    compartmentX.HasValue ? (compartmentY == 0 ? 1 : compartmentY) : null, // workaround to get the lift to accept compartment 0
                    compartmentWidth,
                    compartmentDepth,
                    text1,
                    text2,
                    text3,
                    text4,
                    mid_x,
                    mid_y),
                additionalTelegramAction, token: token);
        }

        /// <summary>
        /// Sends the command to store the shelf.
        /// </summary>
        /// <param name="deviceAttentionAction">The device attention action.</param>
        /// <returns></returns>
        public TelegramStatusAndResponse StoreShelf(Action<TelegramInfo> deviceAttentionAction = null, CancellationToken token = default(CancellationToken))
        {
            return GetCommandStatusAndResponse(builder => builder.StoreShelf(LiftNo, AccessPointNo), deviceAttentionAction, token: token);
        }

        public TelegramStatusAndResponse ClearDisplay(CancellationToken token = default(CancellationToken))
        {
            return GetCommandStatusAndResponse(builder => builder.ClearDisplay(LiftNo, AccessPointNo), null, token: token);
        }

        /// <summary>
        /// Wrapper which retries the handler with control socket exceptions.
        /// </summary>
        /// <typeparam name="T">Return type of handler.</typeparam>
        /// <param name="handler"></param>
        /// <param name="attempt"></param>
        /// <param name="token"></param>
        /// <returns>
        /// The type of the return parameter
        /// </returns>
        private T RetryHandlerOnControlSocketException<T>(Func<T> handler, CancellationToken token, int attempt = 1)
        {
            try
            {
                return handler();
            }
            catch (ControlSocketException x)
            {
                if (attempt > _maxRequestRetries)
                {
                    LogInfo($"{GetName}: maximum number of retries reached! {Environment.NewLine}{x}");
                    // Once retries are exhausted, the exception is not rethrown. Callers get
                    // default(T): a null status, or a TelegramStatusAndResponse with both fields
                    // null.
                    return default(T);
                }

                // The event listener is paused during the backoff. The finally block restarts it
                // even when the delay is cancelled.
                _controlEventHandler.StopEventListener();
                try
                {
                    try
                    {
                        // Backoff grows as e^attempt seconds: attempt 1 waits about 2718 ms,
                        // attempt 2 about 7389 ms, attempt 3 about 20086 ms. Attempt 4 exceeds the
                        // limit and returns default, so a handler runs at most four times.
                        Task.Delay((int)(Math.Exp(attempt) * 1000), token).Wait(token);
                    }
                    catch (OperationCanceledException)
                    {
                        return default(T);
                    }
                }
                finally
                {
                    _controlEventHandler.StartEventListener();
                }

                // Cancellation is checked again after the delay, before another attempt is made.
                if (token.IsCancellationRequested)
                {
                    return default(T);
                }
                LogInfo($"{GetName}: Retry attempt {attempt} ...");
                return RetryHandlerOnControlSocketException(handler, token, attempt + 1);
            }
        }

        /// <summary>
        /// Gets the status and response to a command.
        /// </summary>
        /// <param name="buildTelegram">The build telegram.</param>
        /// <param name="deviceAttentionAction">The device attention action.</param>
        /// <param name="waitForInitialization">True to wait for LSW_INIT in status not set again.</param>
        /// <returns></returns>
        public TelegramStatusAndResponse GetCommandStatusAndResponse(
            Func<TelegramBuilder, string> buildTelegram,
            Action<TelegramInfo> deviceAttentionAction,
            bool waitForInitialization = false,
            CancellationToken token = default(CancellationToken))
        {
            // The retry wraps the initialization wait too, so a timeout on the resend also counts
            // as a retry attempt.
            return RetryHandlerOnControlSocketException(() =>
            {
                var r = GetCommandStatusAndResponseCore(buildTelegram, deviceAttentionAction, token);
                // Initialization is awaited only once: one 500 ms pause and one resend. The second
                // result is returned even if it still reports initializing.
                if (r.Status?.Initializing == true && waitForInitialization && !token.IsCancellationRequested)
                {
                    try
                    {
                        Task.Delay(500, token).Wait(token);
                    }
                    catch (OperationCanceledException)
                    {
                        // If cancelled during the pause, the initializing status is returned as
                        // is.
                        return r;
                    }
                    return GetCommandStatusAndResponseCore(buildTelegram, deviceAttentionAction, token);
                }
                return r;
            }, token);
        }

        private TelegramStatusAndResponse GetCommandStatusAndResponseCore(
            Func<TelegramBuilder, string> buildTelegram,
            Action<TelegramInfo> deviceAttentionAction,
            CancellationToken token)
        {
            // Only one request context may exist at a time. Incoming telegrams are matched against
            // this single context.
            if (_requestContext != null)
            {
                throw new InvalidOperationException("Another command response handler is running.");
            }

            _requestContext = new EventHandlerRequestContext(token)
            {
                InfoHandler = deviceAttentionAction
            };

            try
            {
                var status = GetCommandStatusCore(buildTelegram);
                if (status == null)
                {
                    // Status is null only when the caller's token ended the wait, because a
                    // timeout throws instead.
                    return default(TelegramStatusAndResponse);
                }
                // With an error status, no response is awaited, since WaitForResponse would
                // otherwise block without a timeout.
                return status.Error
                    ? new TelegramStatusAndResponse { Status = status }
                    : new TelegramStatusAndResponse { Status = status, Response = WaitForResponse() };
            }
            finally
            {
                // The context is cleared even on exceptions, so the next request can start.
                // Telegrams that arrive later are logged as unhandled.
                _requestContext = null;
            }
        }

        public TelegramStatus GetCommandStatus(Func<TelegramBuilder, string> buildTelegram, CancellationToken token = default(CancellationToken))
        {
            return RetryHandlerOnControlSocketException(() =>
            {
                // Same guard as the core method, but no response is awaited and there is no info
                // handler.
                if (_requestContext != null)
                {
                    throw new InvalidOperationException("Another command response handler is running.");
                }

                _requestContext = new EventHandlerRequestContext(token);

                try
                {
                    return GetCommandStatusCore(buildTelegram);
                }
                finally
                {
                    _requestContext = null;
                }
            }, token);
        }

        private TelegramStatus GetCommandStatusCore(Func<TelegramBuilder, string> buildTelegram)
        {
            string telegram = buildTelegram(_controlEventHandler.TelegramBuilder);
            LogInfo(GetName + ": telegram request to send: " + telegram);

            // This must stay after the builder call, because Current is read as the id of the
            // telegram just built. It must also stay before Send, so a fast reply is already
            // matched to this request.
            _requestContext.RequestId = _controlEventHandler.TelegramBuilder.RequestIdGenerator.Current;
            var status = SendAndWaitForStatus(telegram);
            if (status != null)
            {
                LogInfo($"{GetName}: {status}");
            }
            else
            {
                LogInfo(GetName + ": waiting for status timeouted");
            }
            return status;
        }

        /// <summary>
        /// Sends the telegram request and waits for the status. Expensive synchronous call.
        /// </summary>
        /// <param name="telegramRequest">Telegram as raw string for sending.</param>
        /// <returns>Status of the lift.</returns>
        /// <exception cref="ControlSocketException"></exception>
        private TelegramStatus SendAndWaitForStatus(string telegramRequest)
        {
            _controlEventHandler.Send(telegramRequest);
            // This waits on the wait handle of the linked token, which is set either by the
            // matching status telegram or by the caller's token. On caller cancellation it returns
            // with Status still null. After 5000 ms it throws, and the retry wrapper catches that.
            bool signaled = _requestContext.StatusTokenSource.Token.WaitHandle.WaitOne(5000); 
            if (!signaled)
            {
                throw new ControlSocketException($"{GetName}: waiting for status timeouted");
            }
            return _requestContext.Status;
        }

        private TelegramResponse WaitForResponse()
        {
            // There is no timeout here. The wait ends only when a response arrives, the caller's
            // token is cancelled, or CancelAnyWaitForResponse runs. In the last two cases Response
            // may be null.
            _requestContext.ResponseTokenSource.Token.WaitHandle.WaitOne();
            return _requestContext.Response;
        }

        /// <summary>
        /// Triggers a blocking wait for the next response (command executed) telegram.
        /// This method blocks until the telegram arrived or the wait is cancelled.
        /// </summary>
        /// <param name="deviceAttentionAction">The device attention action.</param>
        public void WaitForAnyResponse(Action<TelegramInfo> deviceAttentionAction = null, CancellationToken token = default(CancellationToken))
        {
            if (_requestContext != null)
            {
                throw new InvalidOperationException("Another command response handler is running.");
            }

            // No RequestId is set, so the first response telegram for any request ends the wait.
            _requestContext = new EventHandlerRequestContext(token)
            {
                InfoHandler = deviceAttentionAction
            };

            try
            {
                WaitForResponse();
            }
            finally
            {
                _requestContext = null;
            }
        }

        /// <summary>
        /// Call this to interrupt any waiting for a response.
        /// </summary>
        public void CancelAnyWaitForResponse()
        {
            // Only the response wait is cancelled. A pending status wait still runs until its 5000
            // ms timeout.
            _requestContext?.ResponseTokenSource.Cancel();
        }

        public TelegramInfo GetLastEvent()
        {
            // Returns null when no state exists for this lift and access point.
            if (_controlEventHandler.States.TryGetValue(LiftNo, AccessPointNo, out var state))
            {
                return state.LastEvent;
            }
            return null;
        }

        private void ControlEventHandler(object sender, ControlEventArgs e)
        {
            // A null or empty RequestId accepts any telegram. WaitForAnyResponse relies on this
            // because it never sets an id.
            var requestContext = _requestContext;
            if (requestContext != null &&
                (e.Data.RequestId == requestContext.RequestId || string.IsNullOrEmpty(requestContext.RequestId)))
            {
                if (e.Data is TelegramStatus status)
                {
                    requestContext.Status = status;
                    requestContext.StatusTokenSource.Cancel();
                }
                else if (e.Data is TelegramResponse response)
                {
                    requestContext.Response = response;
                    requestContext.ResponseTokenSource.Cancel();
                }
                else if (e.Data is TelegramInfo info)
                {
                    requestContext.InfoHandler?.Invoke(info);
                }
            }
            else
            {
                // This covers telegrams arriving with no active request or carrying another
                // request's id.
                LogInfo($"Unhandled telegram: {e.Data}");
            }
        }

        /// <summary>
        /// Wait for confirm or cancel in SVC
        /// </summary>
        /// <returns>ManipulationResultType</returns>
        public ManipulationResultType WaitForConfirmOrCancel(CancellationTokenSource tokenSource)
        {
            // The flag is reset first, so a confirmation set before this call is not counted.
            IsConfirmed = false;


            TimeIntervalCheck timeIntervalCheck = new TimeIntervalCheck();

            while (true)
            {
                // There is no timeout. With a null tokenSource, only a confirmation ends the loop.
                // Cancellation is checked first, so it wins when both are set.
                if (tokenSource?.IsCancellationRequested == true)
                {
                    LogInfo(GetName + ": waiting for confirm/cancel with result: CANCELLED BY SFI");
                    return ManipulationResultType.Canceled;
                }
                if (IsConfirmed == true)
                {
                    // The flag is consumed so the next wait starts unconfirmed.
                    IsConfirmed = false;
                    LogInfo(GetName + ": waiting for confirm/cancel with result: CONFIRMED BY SFI");
                    return ManipulationResultType.Confirmed;
                }
                // This logs at most once per 5 seconds, while the flags are polled every 500 ms.
                if (timeIntervalCheck.IsInSecond(5))
                {
                    LogInfo(GetName + ": waiting for confirm/cancel");
                }
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            _controlEventHandler = null;
            // This releases the registration created by RegisterEventHandler.
            ControlSocketHandler.Instance.Unregister(_controlSocketRegistration);
        }
    }
}
