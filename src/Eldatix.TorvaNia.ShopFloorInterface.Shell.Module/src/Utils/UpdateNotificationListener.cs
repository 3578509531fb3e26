/*
 * Listens on a SignalR hub for one brand and customer and raises UpdateStarted when the server
 * invokes updateStarted. The connection carries both ids in its query string and a bearer token
 * fetched synchronously from the shop floor token provider. The subscription handle is kept so it
 * can be disposed when the proxy is unset or the listener is disposed. The other overrides log
 * connection, health check and state events tagged with brand and customer, then call the
 * HubListenerBase implementation.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNet.SignalR.Client;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Utils
{
    public class UpdateNotificationListener : HubListenerBase
    {
        /// <summary>
        /// Subscription returned by On; disposing it detaches the updateStarted handler.
        /// </summary>
        private IDisposable _updateRequestNotificationHandler;

        public int CustomerId { get; }
        public TorvaNiaBrand BrandId { get; set; }

        public event EventHandler UpdateStarted;

        public UpdateNotificationListener(TorvaNiaBrand brandId, int customerId)
            : base(ShellConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/DailyUseNotification/DailyUseNotification", "HealthCheck")
        {
            CustomerId = customerId;
            BrandId = brandId;
        }

        protected override void OnInitializeHubConnection()
        {
            // A token is fetched each time this override runs, so the Authorization header gets a
            // freshly requested token.
            var token = GetAccessToken();

            // BrandId is sent as its numeric enum value, e.g. a brand with value 3 becomes
            // brandId=3.
            var queryString = new Dictionary<string, string>
            {
                ["brandId"] = ((int)BrandId).ToString(),
                ["customerId"] = CustomerId.ToString()
            };

            _hubConnection = new HubConnection(_hubAddress, queryString);
            _hubConnection.Headers.Add("Authorization", "Bearer " + token);
            // Trace output from the SignalR client is routed to the event log with brand and
            // customer attached.
            _hubConnection.TraceWriter = new HubTraceWriter(message => ShellEventSource.Log.SignalRTrace((int)BrandId, CustomerId, message));

            base.OnInitializeHubConnection();
        }

        protected override void OnInitializeHubProxy()
        {
            _hubProxy = _hubConnection.CreateHubProxy("dailyUseNotificationHub");
            // The handler is registered before base.OnInitializeHubProxy runs, and its handle is
            // kept for OnUnsetHubProxy.
            _updateRequestNotificationHandler = _hubProxy.On("updateStarted", () =>
            {
                UpdateStarted?.Invoke(this, EventArgs.Empty);
            });
            base.OnInitializeHubProxy();
        }

        protected override void OnUnsetHubProxy()
        {
            _updateRequestNotificationHandler?.Dispose();

            base.OnUnsetHubProxy();
        }

        protected override void OnConnecting()
        {
            ShellEventSource.Log.SignalRConnecting((int)BrandId, CustomerId);
            base.OnConnecting();
        }

        protected override void OnConnectionLost()
        {
            ShellEventSource.Log.SignalRConnectionLost((int)BrandId, CustomerId);
            base.OnConnectionLost();
        }

        protected override void OnHeathCheckHandlerStarting()
        {
            ShellEventSource.Log.SignalRHealthCheckHandlerStarted((int)BrandId, CustomerId);
            base.OnHeathCheckHandlerStarting();
        }

        protected override void OnHeathCheckHandlerEnded()
        {
            ShellEventSource.Log.SignalRHealthCheckHandlerEnded((int)BrandId, CustomerId);
            base.OnHeathCheckHandlerEnded();
        }

        protected override void OnBeforeHealthCheck()
        {
            ShellEventSource.Log.SignalRHealthCheckSending((int)BrandId, CustomerId);
            base.OnBeforeHealthCheck();
        }

        /// <summary>
        /// Logs one of three outcomes: success, unsuccessful without an exception, or failure with
        /// an exception, where the message and the unsuccessful count are recorded.
        /// </summary>
        protected override void OnHealthCheck(bool success, Exception exception = null, int unsuccessfulCount = 0)
        {
            if (success)
            {
                ShellEventSource.Log.SignalRHealthCheckSucceeded((int)BrandId, CustomerId);
            }
            else if (exception == null)
            {
                ShellEventSource.Log.SignalRHealthCheckUnsuccessful((int)BrandId, CustomerId);
            }
            else
            {
                ShellEventSource.Log.SignalRHealthCheckFailed((int)BrandId, CustomerId, unsuccessfulCount, exception.Message);
            }
            base.OnHealthCheck(success, exception, unsuccessfulCount);
        }

        protected override void OnHubConnectionError(Exception ex)
        {
            // ex?.ToString() passes null to the log when no exception is given, instead of
            // throwing.
            ShellEventSource.Log.SignalRConnectionFailed((int)BrandId, CustomerId, ex?.ToString());
            base.OnHubConnectionError(ex);
        }

        protected override void OnHubConnectionConnectionSlow()
        {
            ShellEventSource.Log.UpdateNotificationSignalRSlowConnectionDetected((int)BrandId, CustomerId);
            base.OnHubConnectionConnectionSlow();
        }

        protected override void OnHubConnectionStateChanged(StateChange stateChange)
        {
            ShellEventSource.Log.SignalRConnectionStateChanged((int)BrandId, CustomerId, stateChange.OldState.ToString(), stateChange.NewState.ToString());
            base.OnHubConnectionStateChanged(stateChange);
        }

        private string GetAccessToken()
        {
            var tokenProvider = TokenProviderFactory.ShopFloorInterfaceInstance;
            // .Result blocks the calling thread until the token task completes; a failure in the
            // task surfaces as an AggregateException.
            return tokenProvider.GetAccessTokenAsync("notification_client", "notification_api").Result;
        }

        public override void Dispose()
        {
            // Detaches the updateStarted handler before the base cleanup runs.
            OnUnsetHubProxy();

            base.Dispose();
        }
    }
}
