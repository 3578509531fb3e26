/*
 * Receives trajectory notifications from an orchestration notification client and forwards them,
 * one at a time, to the stock daily-use integration service. Three subscribed handlers each ignore
 * messages whose content type is not theirs. Each handler deserializes the JSON, logs it, queues a
 * closure that does the real work and completes the message, so the callback returns without
 * waiting for the downstream call. StartAsync drains that queue sequentially on a background task,
 * and Dispose stops the queue from accepting more work. Transactions are accepted only from the
 * TorvaNia user name and are enriched with user details from access control before forwarding.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Notification;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Manager;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.Integration;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Integration
{
    /// <summary>
    /// TrajectoryNotificationWorker instances receive actual or discarded Trajectory transactions and publish
    /// the occurred events by notifications.
    /// </summary>
    public sealed class TrajectoryNotificationsWorker : IDisposable
    {
        /// <summary>
        /// Transactions are matched on this literal, while the two notification handlers match on
        /// their type names through nameof.
        /// </summary>
        private const string TrajectoryTransactionContentType = "TrajectoryTransaction";
        /// <summary>
        /// This substring must appear in a transaction's UserName for the transaction to be queued;
        /// the Contains check is case-sensitive.
        /// </summary>
        private const string TorvaNiaUserFirstName = "TorvaNiaUser";
        private const string NotificationsSubscriber = "TrajectoryNotificationsWorker";

        private readonly INotificationClient _notificationClient;
        /// <summary>
        /// Handlers only add here, and the StartAsync loop is the only consumer. Storing
        /// Func&lt;Task&gt; instead of Task means the downstream call does not start until the loop
        /// dequeues it.
        /// </summary>
        private readonly BlockingCollection<Func<Task>> _blockingQueue = new BlockingCollection<Func<Task>>();
        private readonly IAccessControlDailyUseClientFactory _accessControlDailyUseClientFactory;
        private readonly IStockDailyUseClientFactory _stockDailyUseClientFactory;

        public TrajectoryNotificationsWorker(IOrchestrationManager orchestrationManager,
            IAccessControlDailyUseClientFactory accessControlDailyUseClientFactory,
            IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            // Subscriptions are made in the constructor, so messages can be queued before
            // StartAsync is called; they wait in the queue until the loop runs.
            _notificationClient = orchestrationManager.CreateNotificationClient(subscriber: NotificationsSubscriber);
            _notificationClient.Subscribe(ConsumeTransactionMessageAsync);
            _notificationClient.Subscribe(ConsumeLowQuantityNotificationMessageAsync);
            _notificationClient.Subscribe(ConsumeQuantityChangedNotificationMessageAsync);
            _accessControlDailyUseClientFactory = accessControlDailyUseClientFactory;
            _stockDailyUseClientFactory = stockDailyUseClientFactory;
        }

        /// <summary>
        /// Runs the consumer loop on the thread pool. GetConsumingEnumerable blocks until an item
        /// arrives and ends normally once CompleteAdding has been called and the queue is empty. It
        /// throws OperationCanceledException when the token is cancelled, which is logged as
        /// cancelled before the stopped log. Items still queued at cancellation are not run.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerStarted();

                try
                {
                    foreach (var workload in _blockingQueue.GetConsumingEnumerable(cancellationToken))
                    {
                        // Awaited before the next item is taken, so items run strictly one at a
                        // time in queue order. Each workload catches its own exceptions, so one
                        // failure does not end the loop.
                        await workload().ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                    StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerCancelled();
                }

                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerStopped();
            }, cancellationToken);
        }

        /// <summary>
        /// Sets the customer claim, looks the user up, attaches the user details when found and
        /// forwards the transaction. Any failure is logged with the customer id and user name and
        /// is not rethrown, so the loop continues with the next item.
        /// </summary>
        private async Task ConsumeTransactionAsync(StockTrajectoryTransaction transaction)
        {
            try
            {
                // Impersonates NServiceBus security principal to identify owner customer.
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(transaction.CustomerId);

                // The Stock Service only has the UserName field, we want to enrich the
                // notification with user details through AccessControl.
                var userName = transaction.UserName.Split(' ').Last(); //first name only
				// The lookup uses the last space-separated token of UserName: "A B" gives "B", and
				// a name without spaces is used whole. UserName is not null here because the
				// message handler drops transactions without "TorvaNiaUser" in the name.
				var loggedUser = await _accessControlDailyUseClientFactory.Create().GetUserAsync(userName).ConfigureAwait(false);               
                // When no user is found, the transaction is still forwarded, only without
                // UserInfo. Otherwise Name goes to UserName, UserName to FirstName, UserSurname to
                // LastName, and Role to Role.
                if (loggedUser != null)
                {
                    transaction.UserInfo = new Eldatix.TorvaNia.Stock.Integration.UserInfo
                    {
                        UserName = loggedUser.Name,
                        FirstName = loggedUser.UserName,
                        LastName = loggedUser.UserSurname,
                        Role = loggedUser.Role
                    };
                }
                
                // A new integration client is created for each queued item.
                var stockDailyUseIntegrationClient = _stockDailyUseClientFactory.CreateIntegrationClient();
                await stockDailyUseIntegrationClient.ConsumeTrajectoryTransactionAsync(transaction).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerMessageConsumingFailed(transaction.CustomerId,
                    transaction.UserName,
                    exception.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern without user enrichment: set the customer claim and forward.
        /// Any failure is logged with the product SKU and adjusted quantity, where a null quantity
        /// is logged as 0.
        /// </summary>
        private async Task ConsumeQuantityChangedNotificationAsync(TrajectoryQuantityChangedNotification notification)
        {
            try
            {
                // Impersonates NServiceBus security principal to identify owner customer.
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(notification.CustomerId);

                var stockDailyUseIntegrationClient = _stockDailyUseClientFactory.CreateIntegrationClient();
                await stockDailyUseIntegrationClient.ConsumeTrajectoryQuantityChangedAsync(notification).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerQuantityChangedConsumingFailed(
                    notification.CustomerId,
                    notification.ProductSku,
                    notification.InvAdjustedQty.GetValueOrDefault(),
                    exception.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as the quantity-changed item. The failure log carries the
        /// current quantity, with null logged as 0.
        /// </summary>
        private async Task ConsumeLowQuantityNotificationAsync(TrajectoryLowQuantityNotification notification)
        {
            try
            {
                // Impersonates NServiceBus security principal to identify owner customer.
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(notification.CustomerId);

                var stockDailyUseIntegrationClient = _stockDailyUseClientFactory.CreateIntegrationClient();
                await stockDailyUseIntegrationClient.ConsumeTrajectoryLowQuantityAsync(notification).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerLowQuantityConsumingFailed(
                    notification.CustomerId,
                    notification.ProductSku,
                    notification.CurrentQty.GetValueOrDefault(),
                    exception.ToString());
            }
        }

        /// <summary>
        /// Consumes messages asynchronously.
        /// </summary>
        private Task ConsumeTransactionMessageAsync(INotificationMessage message, CancellationToken token)
        {
            // Runs on the notification client's callback and only filters and queues, leaving the
            // downstream call to the StartAsync loop.
            try
            {
                if (message.ContentType != TrajectoryTransactionContentType)
                {
                    // Messages of other content types are left to the other handlers and are
                    // returned without being completed.
                    return Task.CompletedTask;
                }

                var json = message.GetContent<string>();
                // A parsing error lands in the catch below, which logs and rethrows, so the
                // message is not completed.
                var trajectoryTrasaction = JsonConvert.DeserializeObject<StockTrajectoryTransaction>(json);

                // We get transactions from TorvaNia user (it simulates other system's user behaviours)
                // because of the notification subscription
                if (trajectoryTrasaction == null || !(trajectoryTrasaction.UserName?.Contains(TorvaNiaUserFirstName) ?? false))
                {
                    // Filtered transactions, including a null result or a null UserName, return
                    // without completing the message.
                    return Task.CompletedTask;
                }

                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerIncommingTransaction(trajectoryTrasaction.CustomerId,
                    trajectoryTrasaction.Id,
                    trajectoryTrasaction.UserName);

                // The closure captures this deserialized object. Once Dispose has called
                // CompleteAdding, Add throws InvalidOperationException, which the catch logs and
                // rethrows.
                _blockingQueue.Add(() => ConsumeTransactionAsync(trajectoryTrasaction));

                // We set the message as complete to allow the notification service to continue sending the next one.
                // Otherwise, the notification service will consider this message as expired and will produce a network overhead.
                // NOTE: if the service fails processing the message (i.e. something happens meanwhile) the notification service will resend it.
                return message.CompleteAsync();
            }
            catch (Exception exception)
            {
                // Rethrowing hands the failure back to the notification client instead of
                // completing the message.
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerMessageProcessingFailed(message.ContentType, exception.ToString());
                throw;
            }
        }

        private Task ConsumeLowQuantityNotificationMessageAsync(INotificationMessage message, CancellationToken token)
        {
            try
            {
                // The content type is compared with the class name of the notification type.
                if (message.ContentType != nameof(TrajectoryLowQuantityNotification))
                {
                    return Task.CompletedTask;
                }

                var json = message.GetContent<string>();
                // No user filter applies here: every message of this content type is logged and
                // queued.
                var notification = JsonConvert.DeserializeObject<TrajectoryLowQuantityNotification>(json);

                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerIncommingLowQuantityNotification(
                    notification.CustomerId, notification.ProductSku, notification.CurrentQty.GetValueOrDefault());

                _blockingQueue.Add(() => ConsumeLowQuantityNotificationAsync(notification));
                return message.CompleteAsync();
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerMessageProcessingFailed(message.ContentType, exception.ToString());
                throw;
            }
        }

        private Task ConsumeQuantityChangedNotificationMessageAsync(INotificationMessage message, CancellationToken token)
        {
            try
            {
                if (message.ContentType != nameof(TrajectoryQuantityChangedNotification))
                {
                    return Task.CompletedTask;
                }

                var json = message.GetContent<string>();
                var notification = JsonConvert.DeserializeObject<TrajectoryQuantityChangedNotification>(json);

                // Besides the SKU and adjusted quantity, the incoming log also records
                // LocationStatus.
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerIncommingQuantityChangedNotification(
                    notification.CustomerId,
                    notification.ProductSku,
                    notification.InvAdjustedQty.GetValueOrDefault(),
                    notification.LocationStatus);

                _blockingQueue.Add(() => ConsumeQuantityChangedNotificationAsync(notification));
                return message.CompleteAsync();
            }
            catch (Exception exception)
            {
                StockEventSource.DailyUseInstanceLog.TrajectoryNotificationsWorkerMessageProcessingFailed(message.ContentType, exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Disposes the notification client and then marks the queue complete. The StartAsync loop
        /// still runs the items already queued and then stops, and any later Add throws.
        /// </summary>
        public void Dispose()
        {
            _notificationClient.Dispose();
            _blockingQueue.CompleteAdding();
        }
    }
}
