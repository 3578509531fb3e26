/*
 * Listens on a SignalR hub for shop-floor commands from the administration side and turns each
 * incoming hub call into a .NET event. The base class drives the lifecycle through overridable
 * hooks. OnInitializeHubConnection builds the connection with identifying query values,
 * OnInitializeHubProxy registers one handler per hub method and keeps its subscription, and
 * OnUnsetHubProxy releases those subscriptions. The remaining overrides log connection,
 * health-check and error activity with this listener's customer and device, then defer to the
 * base. Cloud listeners identify themselves only by machine and the cloud flag; device listeners
 * also send their customer and device ids.
 */
namespace Eldatix.TorvaNia.Notifications.Client.DailyUse
{
    using System;
    using System.Collections.Generic;

    using Microsoft.AspNet.SignalR.Client;

    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Client.Events;

    public sealed class ShopFloorNotificationsHubListener : HubListenerBase, IShopFloorNotificationsHubListener, IDisposable
    {
        /// <summary>
        /// Each of these events is raised from a hub handler below, and only if it has subscribers
        /// at the moment the message arrives.
        /// </summary>
        public event EventHandler<DeviceForceSynchronizationEventArgs> ForceSynchronization;
        public event EventHandler<DeviceNotifySynchronizationChangesEventArgs> NotifySynchronizationChanges;
        public event EventHandler<ShopFloorNotificationEventArgs> NotifyBeforeLock;
        public event EventHandler<ShopFloorNotificationEventArgs> RequireOnlineConfirmation;
        public event EventHandler<DemoToLiveTransitionShopFloorNotificationEventArgs> DemoToLiveTransationStarted;
        public event EventHandler<DeleteCustomerShopFloorNotificationEventArgs> DeleteCustomerStarted;

        /// <summary>
        /// Set to zero for cloud listeners. It is used in every log entry and, for device
        /// listeners, sent to the hub.
        /// </summary>
        private readonly int _customerId;

        private readonly string _deviceId;

        private readonly bool _isCloud;

        /// <summary>
        /// Subscription tokens returned by On; disposing a token detaches its handler from the
        /// proxy, which is what OnUnsetHubProxy does.
        /// </summary>
        private IDisposable _forceSynchronizationHandler;

        private IDisposable _notifySynchronizationChanges;

        private IDisposable _notifyBeforeLockHandler;

        private IDisposable _requireOnlineNotificationHandler;

        private IDisposable _demoToLiveTransitionStartedHandler;

        private IDisposable _deleteCustomerHandler;

        /// <summary>
        /// Cloud constructor: there is no customer or device, so the ids fall back to 0 and an
        /// empty string.
        /// </summary>
        public ShopFloorNotificationsHubListener(bool isCloud)
            : base(
                ConnectivitySettings.Instance.AdministrationBaseUri + "/ShopFloorNotifications/ShopFloorNotificationsSignalRHub",
                "HealthCheck")
        {
            this._isCloud = isCloud;
            this._customerId = 0;
            this._deviceId = string.Empty;
        }

        /// <summary>
        /// The device constructor chains through the non-cloud path and then overwrites the
        /// defaults set there. Readonly fields can still be assigned here because construction is
        /// still in progress.
        /// </summary>
        public ShopFloorNotificationsHubListener(int customerId, string deviceId)
            : this(false)
        {
            this._customerId = customerId;
            this._deviceId = deviceId;
        }

        protected override void OnInitializeHubConnection()
        {
            // bool.ToString yields "True" or "False", so the hub receives isCloud=True or
            // isCloud=False.
            var querystringData = new Dictionary<string, string>
            {
                { "instanceName", Environment.MachineName },
                { "isCloud", this._isCloud.ToString() }
            };

            // Only device listeners send these ids; for example, customer 42 on device "A1" adds
            // customerId=42 and deviceId=A1.
            if (!this._isCloud)
            {
                querystringData.Add("deviceId", this._deviceId);
                querystringData.Add("customerId", this._customerId.ToString());
            }

            this._hubConnection = new HubConnection(this._hubAddress, querystringData);
            // Hub tracing goes into the event source, tagged with this listener's own ids.
            this._hubConnection.TraceWriter = new HubTraceWriter(message => NotificationEventSource.Log.HubTrace(this._customerId, this._deviceId, message));

            // The base hook runs last, after the connection and its trace writer are set.
            base.OnInitializeHubConnection();
        }

        protected override void OnInitializeHubProxy()
        {
            // The proxy name must match the server hub's name. Each On registration below binds a
            // hub method name to its argument types.
            this._hubProxy = this._hubConnection.CreateHubProxy("ShopFloorNotificationsSignalRHub");
            this._forceSynchronizationHandler = this._hubProxy.On<int, string, string, bool>(
             "ForceSynchronization",
             (customerId, deviceId, userName, changesOnly) => {
                 // Logs both this listener's customer id and the id in the message. These can
                 // differ, for example for a cloud listener whose own id is 0.
                 NotificationEventSource.Log.NotificationReceived(this._customerId, "ForceSynchronization", customerId, deviceId, userName, changesOnly);
                 this.ForceSynchronization?.Invoke(this, new DeviceForceSynchronizationEventArgs
                 {
                     ChangesOnly = changesOnly,
                     CustomerId = customerId,
                     DeviceId = deviceId,
                     UserName = userName
                 });
             });

            this._notifySynchronizationChanges = this._hubProxy.On<int, string, long, long>(
                "NotifySynchronizationChanges",
                (customerId, deviceId, syncStart, syncEnd) =>
                {
                    NotificationEventSource.Log.NotificationReceived(this._customerId, "NotifySynchronizationChanges", customerId, deviceId, syncStart, syncEnd);
                    this.NotifySynchronizationChanges?.Invoke(
                        this,
                        new DeviceNotifySynchronizationChangesEventArgs { CustomerId = customerId, DeviceId = deviceId, SyncStart = syncStart, SyncEnd = syncEnd });
                });

            this._notifyBeforeLockHandler = this._hubProxy.On<int, string, string>(
                "NotifyBeforeLock",
                (customerId, deviceId, userName) => {
                    NotificationEventSource.Log.NotificationReceived(this._customerId, "NotifyBeforeLock", customerId, deviceId, userName);
                    this.NotifyBeforeLock?.Invoke(this, new ShopFloorNotificationEventArgs { CustomerId = customerId, DeviceId = deviceId, UserName = userName });
                    });

            this._requireOnlineNotificationHandler = this._hubProxy.On<int, string, string>(
                "RequireOnlineConfirmation",
                (customerId, deviceId, userName) =>
                    {
                        NotificationEventSource.Log.NotificationReceived(this._customerId, "RequireOnlineConfirmation", customerId, deviceId, userName);
                        this.RequireOnlineConfirmation?.Invoke(
                        this,
                        new ShopFloorNotificationEventArgs { CustomerId = customerId, DeviceId = deviceId, UserName = userName });
                    });

            // The arguments are the customer id, the user name and an untyped transition type; the
            // type stays object and is passed through unchanged.
            this._demoToLiveTransitionStartedHandler = this._hubProxy.On<int, string, object>(
                "DemoToLiveTransationStarted",
                (customerId, userName, transitionType) =>
                    {
                        NotificationEventSource.Log.NotificationReceived(this._customerId, "DemoToLiveTransationStarted", customerId, userName, transitionType);
                        this.DemoToLiveTransationStarted?.Invoke(
                        this,
                        new DemoToLiveTransitionShopFloorNotificationEventArgs { CustomerId = customerId, TransitionType = transitionType, UserName = userName });
                    });

            // Only the customer id and the user name arrive here; no device id is carried.
            this._deleteCustomerHandler = this._hubProxy.On<int, string>(
                "DeleteCustomerStarted",
                (customerId, userName) =>
                {
                    NotificationEventSource.Log.NotificationReceived(this._customerId, "DeleteCustomerStarted", customerId, userName);
                    this.DeleteCustomerStarted?.Invoke(
                        this,
                        new DeleteCustomerShopFloorNotificationEventArgs
                            {
                                CustomerId = customerId,
                                UserName = userName
                            });
                });

            base.OnInitializeHubProxy();
        }

        /// <summary>
        /// Each token is null until OnInitializeHubProxy has run, hence the null-conditional
        /// disposes.
        /// </summary>
        protected override void OnUnsetHubProxy()
        {
            this._forceSynchronizationHandler?.Dispose();
            this._notifySynchronizationChanges?.Dispose();
            this._notifyBeforeLockHandler?.Dispose();
            this._requireOnlineNotificationHandler?.Dispose();
            this._demoToLiveTransitionStartedHandler?.Dispose();
            this._deleteCustomerHandler?.Dispose();
            base.OnUnsetHubProxy();
        }

        /// <summary>
        /// This hook and the ones below add a log entry and then call the base, so the base
        /// behaviour is unchanged.
        /// </summary>
        protected override void OnConnecting()
        {
            NotificationEventSource.Log.SignalRConnectionStarting(this._customerId, this._deviceId);
            base.OnConnecting();
        }

        protected override void OnConnectionLost()
        {
            NotificationEventSource.Log.SignalRConnectionLost(this._customerId, this._deviceId);
            base.OnConnectionLost();
        }

        protected override void OnHeathCheckHandlerStarting()
        {
            NotificationEventSource.Log.SignalRHealthCheckHandlerStarted(this._customerId, this._deviceId);
            base.OnHeathCheckHandlerStarting();
        }

        protected override void OnHeathCheckHandlerEnded()
        {
            NotificationEventSource.Log.SignalRHealthCheckHandlerEnded(this._customerId, this._deviceId);
            base.OnHeathCheckHandlerEnded();
        }

        protected override void OnBeforeHealthCheck()
        {
            NotificationEventSource.Log.HealthCheckSending(this._customerId, this._deviceId);
            base.OnBeforeHealthCheck();
        }

        /// <summary>
        /// The three outcomes are logged differently. A success is logged as such. A failure
        /// without an exception is logged as simply unsuccessful. A failure with an exception is
        /// logged with unsuccessfulCount and the message, so a third failure after a timeout logs
        /// count 3 and the timeout text.
        /// </summary>
        protected override void OnHealthCheck(bool success, Exception exception = null, int unsuccessfulCount = 0)
        {
            if (success)
            {
                NotificationEventSource.Log.HealthCheckSucceeded(this._customerId, this._deviceId);
            }
            else
            {
                if (exception == null)
                {
                    NotificationEventSource.Log.HealthCheckUnsuccessful(this._customerId, this._deviceId);
                }
                else
                {
                    NotificationEventSource.Log.SignalRHealthCheckFailed(this._customerId, this._deviceId, unsuccessfulCount, exception.Message);
                }
            }

            base.OnHealthCheck(success, exception, unsuccessfulCount);
        }

        protected override void OnHubConnectionStateChanged(StateChange stateChange)
        {
            // The state names come from ConnectionState.ToString, for example Connecting and
            // Connected.
            NotificationEventSource.Log.SignalRConnectionStateChanged(this._customerId, this._deviceId, stateChange.OldState.ToString(), stateChange.NewState.ToString());
            base.OnHubConnectionStateChanged(stateChange);
        }

        protected override void OnHubConnectionConnectionSlow()
        {
            NotificationEventSource.Log.SignalRSlowConnectionDetected(this._customerId, this._deviceId);
            base.OnHubConnectionConnectionSlow();
        }

        protected override void OnHubConnectionError(Exception ex)
        {
            // ex?.ToString() passes null to the log when no exception object is given.
            NotificationEventSource.Log.SignalRConnectionFailed(this._customerId, this._deviceId, ex?.ToString());
            base.OnHubConnectionError(ex);
        }

        /// <summary>
        /// Overrides the base Dispose so that the six handler subscriptions held in this class are
        /// also released, before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            // Ensure unsubscription of events
            this.OnUnsetHubProxy();

            // Dispose connection resources
            base.Dispose();
        }
    }
}
