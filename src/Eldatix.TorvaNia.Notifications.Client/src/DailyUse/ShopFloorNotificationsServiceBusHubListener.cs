/*
 * Receives the same shop-floor notifications from a service bus queue instead of a SignalR hub and
 * exposes them through the same listener events. The constructor only wires the consumer's message
 * and exception handlers; messages start arriving once ConnectAsync starts the consumer. Each
 * message's ContentType selects the payload type to deserialize. The message is then confirmed,
 * and after that the matching event is raised. A consumer exception stops the consumer and
 * reconnects, and ConnectAsync retries every 30 seconds until starting succeeds.
 */
using Eldatix.TorvaNia.Notifications.Client.Events;

namespace Eldatix.TorvaNia.Notifications.Client.DailyUse
{
    using System;
    using System.Threading.Tasks;

    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Parameters;

    using TorvaNia.Infrastructure.ServiceBus;
    using TorvaNia.Infrastructure.ServiceBus.Events;

    public class ShopFloorNotificationsServiceBusHubListener : IShopFloorNotificationsHubListener, IDisposable
    {
        /// <summary>
        /// Fixed queue name, so every instance reads from this one queue.
        /// </summary>
        private const string ShopFloorNotificationsQueueName = "ShopFloorNotificationsQueue";

        /// <summary>
        /// Pause between failed start attempts in ConnectAsync.
        /// </summary>
        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(30);

        private readonly ServiceBusQueueConsumer _serviceBusQueueListener;

        public event EventHandler<DeviceForceSynchronizationEventArgs> ForceSynchronization;

        public event EventHandler<DeviceNotifySynchronizationChangesEventArgs> NotifySynchronizationChanges;

        public event EventHandler<ShopFloorNotificationEventArgs> NotifyBeforeLock;

        public event EventHandler<ShopFloorNotificationEventArgs> RequireOnlineConfirmation = delegate { };

        public event EventHandler<DemoToLiveTransitionShopFloorNotificationEventArgs> DemoToLiveTransationStarted;

        public event EventHandler<DeleteCustomerShopFloorNotificationEventArgs> DeleteCustomerStarted;

        public ShopFloorNotificationsServiceBusHubListener(string connectionString)
        {
            this._serviceBusQueueListener = new ServiceBusQueueConsumer(connectionString, ShopFloorNotificationsQueueName);

            // Both handlers are attached once, here, so reconnects reuse the same consumer and the
            // same subscriptions.
            this._serviceBusQueueListener.ExceptionOccurred += this.ServiceBusQueueListenerExceptionOccurredEventHandler;
            this._serviceBusQueueListener.MessageReceived += this.ServiceBusQueueListenerMessageReceivedEventHandler;
        }

        private void ServiceBusQueueListenerMessageReceivedEventHandler(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // ContentType names the kind of notification; an unmatched name falls to the
                // default branch.
                switch (e.Message.ContentType)
                {
                    case "ForceSynchronization":
                        {
                            // Deserialization happens before confirmation, so a payload that fails
                            // to parse is never confirmed, and its exception is only logged by the
                            // catch below.
                            var deviceSynchronizationParameter = e.Message.GetData<DeviceSynchronizationParameter>();
                            // The message is confirmed before the event is raised, so it is
                            // already confirmed if a subscriber throws; that exception is then
                            // only logged.
                            e.Message.ConfirmAsync().Wait();
                            // With ?. the event is skipped when no subscriber is attached, yet the
                            // message stays confirmed.
                            this.ForceSynchronization?.Invoke(this,
                                new DeviceForceSynchronizationEventArgs
                                    {
                                        ChangesOnly = deviceSynchronizationParameter.ChangesOnly,
                                        CustomerId = deviceSynchronizationParameter.CustomerId,
                                        DeviceId = deviceSynchronizationParameter.DeviceId,
                                        UserName = deviceSynchronizationParameter.UserName
                                    });
                        }

                        break;
                    case "NotifySynchronizationChanges":
                        {
                            var deviceSynchronizationChangesParameter = e.Message.GetData<DeviceSynchronizationChangesParameter>();
                            e.Message.ConfirmAsync().Wait();
                            this.NotifySynchronizationChanges?.Invoke(this,
                                new DeviceNotifySynchronizationChangesEventArgs
                                    {
                                        CustomerId = deviceSynchronizationChangesParameter.CustomerId,
                                        DeviceId = deviceSynchronizationChangesParameter.DeviceId,
                                        SyncEnd = deviceSynchronizationChangesParameter.SyncEnd,
                                        SyncStart = deviceSynchronizationChangesParameter.SyncStart
                                    });
                        }

                        break;
                    case "NotifyBeforeLock":
                        {
                            var userDeviceParameter = e.Message.GetData<UserDeviceParameter>();
                            e.Message.ConfirmAsync().Wait();
                            this.NotifyBeforeLock?.Invoke(this,
                                new ShopFloorNotificationEventArgs
                                    {
                                        CustomerId = userDeviceParameter.CustomerId,
                                        DeviceId = userDeviceParameter.DeviceId,
                                        UserName = userDeviceParameter.UserName
                                    });
                        }

                        break;

                    case "DemoToLiveTransitionStarted":
                        {
                            // The transition type arrives in the generic Data field of
                            // ObjectUserCustomerParameter.
                            var p = e.Message.GetData<ObjectUserCustomerParameter>();
                            e.Message.ConfirmAsync().Wait();
                            this.DemoToLiveTransationStarted?.Invoke(
                                this,
                                new DemoToLiveTransitionShopFloorNotificationEventArgs
                                    {
                                        CustomerId = p.CustomerId,
                                        UserName = p.UserName,
                                        TransitionType = p.Data
                                    });
                        }

                        break;
                    
                    case "DeleteCustomerStarted":
                        {
                            // Same parameter type as the demo transition, but only the customer id
                            // and the user name are used.
                            var p = e.Message.GetData<ObjectUserCustomerParameter>();
                            e.Message.ConfirmAsync().Wait();
                            this.DeleteCustomerStarted?.Invoke(
                                this,
                                new DeleteCustomerShopFloorNotificationEventArgs()
                                    {
                                        CustomerId = p.CustomerId,
                                        UserName = p.UserName,
                                    });
                        }

                        break;
                    default:
                        // Unknown kinds are returned instead of confirmed, and no event is raised
                        // for them.
                        e.Message.ReturnAsync().Wait();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps one bad message or a failing subscriber from escaping the
                // consumer's callback.
                NotificationEventSource.Log.Failure(ex);
            }
        }

        /// <summary>
        /// Recovery path: log the failure, stop the consumer, then start again through
        /// ConnectAsync. The method is async void to fit the event handler signature.
        /// </summary>
        private async void ServiceBusQueueListenerExceptionOccurredEventHandler(object sender, ExceptionOccurredEventArgs e)
        {
            NotificationEventSource.Log.Failure(e.Exception);
            NotificationEventSource.Log.ServiceBusConnectionLost();

            try
            {
                // Stop failures are ignored because the consumer is restarted right after.
                await this._serviceBusQueueListener.StopAsync().ConfigureAwait(false);
            }
            catch
            {
            }

            await this.ConnectAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Retries recursively with a 30 second pause until StartAsync succeeds. There is no
        /// attempt limit, so the returned task completes only once the consumer has started.
        /// </summary>
        public async Task ConnectAsync()
        {
            NotificationEventSource.Log.ServiceBusConnectionStarting();
            try
            {
                await this._serviceBusQueueListener.StartAsync().ConfigureAwait(false);
            }
            catch
            {
                NotificationEventSource.Log.ServiceBusConnectionLost();
                await Task.Delay(ReconnectDelay).ConfigureAwait(false);
                await this.ConnectAsync().ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            // Blocks until the consumer stops; the handlers attached in the constructor stay
            // subscribed.
            this._serviceBusQueueListener.StopAsync().Wait();
        }
    }
}
