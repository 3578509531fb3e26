/*
 * Receives Apex messages from a Service Bus subscription and passes the relevant ones to the
 * adapter. The constructor subscribes at once to a notification client taken from one process-wide
 * OrchestrationManager, and Subscribe later supplies the validation and notification callbacks.
 * Only messages that pass validation are completed and forwarded, after being turned into a
 * NotificationMessage.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Infrastructure.Orchestration;
    using Eldatix.TorvaNia.Infrastructure.Orchestration.Manager;
    using Eldatix.TorvaNia.Infrastructure.Orchestration.Notification;
    using Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus;
    using Eldatix.TorvaNia.Integration.Apex;

    public class AdapterNotificationClient : IDisposable
    {
        private const string ApexAdapterSubscribers = "ApexAdapterSubscribers";

        private readonly INotificationClient _notificationClient;

        private ApexNotificationHandler _handler;

        private ApexValidationHandler _validationHandler;

        public AdapterNotificationClient()
        {
            this._notificationClient = Orchestration.Value.CreateNotificationClient();
            // The validation handler is called without a null check, so Subscribe must run before
            // messages reach NotificationHandler; ApexAdapter calls it right after construction.
            this._notificationClient.Subscribe(this.NotificationHandler);
        }

        public void Subscribe(ApexNotificationHandler handler, ApexValidationHandler validationHandler)
        {
            this._handler = handler;
            this._validationHandler = validationHandler;
        }

        /// <summary>
        /// Messages of other content types and messages that fail validation are left uncompleted;
        /// the method itself always returns a completed task.
        /// </summary>
        private Task NotificationHandler(INotificationMessage message, System.Threading.CancellationToken token)
        {
            if (message == null)
            {
                return Task.CompletedTask;
            }

            if (message.ContentType == "TrajectoryTransaction")
            {
                var transaction = JsonConvert.DeserializeObject<TrajectoryTransaction>(message.GetContent<string>());
                // Transactions are matched by employee id, which ApexAdapter compares with the
                // generated barcode.
                if (this._validationHandler(transaction.EmployeeId, null))
                {
                    // The message is completed with a synchronous wait before the handler runs,
                    // and the task the handler returns is not awaited.
                    message.CompleteAsync().Wait();
                    this._handler?.Invoke(NotificationMessage.FromTrajectoryTransaction(transaction), token);
                }
            }
            else if (message.ContentType == "TrajectoryDeviceLog")
            {
                var deviceLog =
                    JsonConvert.DeserializeObject<TrajectoryDeviceLog>(message.GetContent<string>());

                // Only device logs of type QTY_TAKEN_ZERO are considered, and they are matched by
                // user name.
                if (deviceLog.LogType == "QTY_TAKEN_ZERO"
                    && this._validationHandler(null, deviceLog.UserName))
                {
                    message.CompleteAsync().Wait();
                    this._handler?.Invoke(NotificationMessage.FromTrajectoryDeviceLog(deviceLog), token);
                }
            }

            return Task.CompletedTask;
        }

        public void Dispose() => ((IDisposable)this._notificationClient).Dispose();

        /// <summary>
        /// Built on first use and shared by every instance: the publisher is the configured
        /// messaging topic, and the subscriber is the fixed ApexAdapterSubscribers name.
        /// </summary>
        private static readonly Lazy<OrchestrationManager> Orchestration = new Lazy<OrchestrationManager>(() =>
        {
            return new OrchestrationManager(
                new ChannelManager(
                    ServiceBusSettings.Instance.ConnectionString),
                new OrchestrationConfiguration()
                {
                    PublisherName = ServiceBusSettings.Instance.MessagingTopic,
                    SubscriberName = ApexAdapterSubscribers
                });
        });
    }
}
