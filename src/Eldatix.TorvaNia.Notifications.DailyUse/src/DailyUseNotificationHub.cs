/*
 * Tracks authenticated clients of the daily-use SignalR hub and answers their health probes. On
 * connect a client joins its customer's group and, unless it is the "system" user, is recorded in
 * the shared IHubState. A reconnect records the client again and a disconnect removes it.
 * On-premise connections also start a background machine initialization for the customer.
 * HealthCheck compares the client's last observed event time with the timestamp held by
 * LastSentNotificationsService.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications.DailyUse.State;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    [AuthorizeAttribute]
    public class DailyUseNotificationHub : Hub<IDailyUseNotificationHub>
    {
        private const string System = "system";
        private readonly IHubState _hubState;
        private readonly LastSentNotificationsService _lastSentNotificationsService;
        /// <summary>
        /// Built on first use only, so hub instances that never initialize machines never create a
        /// client.
        /// </summary>
        private readonly Lazy<IVendingMachinesClient> _vendingMachinesClientLazy;

        public DailyUseNotificationHub(IHubState hubState, LastSentNotificationsService lastSentNotificationsService, IVendingMachineClientFactory vendingMachineClientFactory)
        {
            _hubState = hubState;
            _lastSentNotificationsService = lastSentNotificationsService;
            _vendingMachinesClientLazy = new Lazy<IVendingMachinesClient>(vendingMachineClientFactory.Create);
        }

        private IVendingMachinesClient VendingMachinesClient => _vendingMachinesClientLazy.Value;

        public override Task OnReconnected()
        {
            var customerId = Context.User.GetCustomerId();
            var userName = Context.User.GetUserName();
            // The "system" account is not tracked as a user connection, though its reconnect is
            // still logged.
            if (userName != System)
            {
                _hubState.AddOrUpdate(Context.ConnectionId, customerId, userName,
                    "DailyUseNotificationHub");
            }

            NotificationEventSource.Log.UserHasBeenReconnectedToTheSignalRHub(customerId, userName, "DailyUseNotificationHub");

            return base.OnReconnected();
        }

        public override async Task OnConnected()
        {
            var customerId = Context.User.GetCustomerId();
            var userName = Context.User.GetUserName();

            try
            {
                // Group membership comes first; if it fails the connection is treated as gone.
                await Groups.Add(Context.ConnectionId, GroupsHelper.GetGroupName(customerId));
            }
            catch (TaskCanceledException)
            {
                NotificationEventSource.Log.ConnectionToSignalRHubNotAvailableAnymore(
                    customerId, userName, "DailyUseNotificationHub", "added");
                return;
            }

            if (userName != System)
            {
                _hubState.AddOrUpdate(Context.ConnectionId, customerId, userName,
                    "DailyUseNotificationHub");

                if (ConnectivitySettings.Instance.IsOnPremise)
                {
                    // fire and forget in order to not block signalR connections for the duration of the
                    // initialization request
                    Task.Run(async () =>
                    {
                        // Nothing awaits this task, so exceptions must be caught and logged here
                        // or they would go unobserved.
                        try
                        {
                            await VendingMachinesClient.InitializeMachinesAsync(customerId,
                                ConnectivitySettings.Instance.DeviceId, InitializeReason.InitializeData);
                        }
                        catch (Exception e)
                        {
                            NotificationEventSource.Log.Failure(e);
                        }
                    });
                }
            }

            NotificationEventSource.Log.UserConnectedToSignalRHub(customerId, userName,
                "DailyUseNotificationHub");
            await base.OnConnected();
        }

        public override async Task OnDisconnected(bool stopCalled)
        {
            var customerId = Context.User.GetCustomerId();
            var userName = Context.User.GetUserName();
            if (userName != System)
            {
                // Mirrors the AddOrUpdate in OnConnected and OnReconnected, using the same
                // connection, customer and user keys.
                _hubState.TryRemove(Context.ConnectionId, customerId, userName, "DailyUseNotificationHub");
            }

            NotificationEventSource.Log.UserDisconnectedFromSignalRHub(customerId, userName,
                "DailyUseNotificationHub");

            await base.OnDisconnected(stopCalled);
        }

        public bool HealthCheck(DateTime lastObservedEventTimeUtc)
        {
            var lastSentMessage = _lastSentNotificationsService.GetLastSent();

            NotificationEventSource.Log.DailyUseHealthCheckReceived(Context.ConnectionId, lastObservedEventTimeUtc,
                lastSentMessage);

            // Healthy when the observed time plus the tolerance is later than the last send. For
            // example, with a 30 s tolerance and an observation at t, a last send at t+20 s gives
            // t+30 > t+20, which is true, while a last send at t+40 s gives false. Before anything
            // is set the last send is DateTime.MinValue, so any observed time passes.
            return lastObservedEventTimeUtc.AddSeconds(ScalabilitySettings.Instance.SignalRHealthCheckToleranceInSeconds) > lastSentMessage;
        }
    }
}
