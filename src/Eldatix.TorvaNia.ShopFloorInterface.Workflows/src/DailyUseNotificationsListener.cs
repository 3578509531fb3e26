/*
 * Listens for shop-floor notifications from a hub or service bus listener and turns each one into
 * background work. That work is queued synchronization tasks, device-lock or demo-to-live
 * notifications, or demo-to-live and delete-customer workflows. The constructor picks the listener
 * from scalability and connectivity settings and subscribes six handlers, and StartListeningAsync
 * then connects the listener in the background. On-premise, most handlers log and drop
 * notifications whose customer or device differs from this instance's. Forced synchronizations go
 * through a throttle per customer and device, which cancels a running worker where allowed before
 * scheduling the forced tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Notifications.Client.Events;
using Eldatix.TorvaNia.Synchronization.DailyUse.Data.Context;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public sealed class DailyUseNotificationsListener : IDisposable
    {
        /// <summary>
        /// Window length given to every throttle created in _forcedSynchronizationThrottles.
        /// </summary>
        private static readonly TimeSpan ForceSynchronizationThrottleTime = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Built separately from the workflow container passed to the constructor. Every scheduling
        /// call opens its own lifetime scope on it and disposes that scope right after adding one
        /// task.
        /// </summary>
        private readonly IContainer _tasksContainer;

        private readonly IWorkflowFactory _workflowFactory;

        /// <summary>
        /// Used only by CancelSynchronization to look up the worker currently running for a
        /// customer and device.
        /// </summary>
        private readonly ISynchronizationWorkerFactory _workerFactory;

        private readonly IShopFloorNotificationsHubListener _shopFloorNotificationsListener;

        /// <summary>
        /// Holds one throttle per customer and device pair. The entry is created on the first
        /// forced synchronization for that pair and reused after that, so later signals for the
        /// pair reach the same throttle and callback.
        /// </summary>
        private readonly ConcurrentDictionary<(int customerId, string deviceId), WindowedThrottle<(string userName, bool changesOnly)>>
            _forcedSynchronizationThrottles = new ConcurrentDictionary<(int, string), WindowedThrottle<(string, bool)>>();

        public DailyUseNotificationsListener(IContainer workflowContainer)
        {
            // Only the task services come from this container, while the workflow and worker
            // factories are resolved from workflowContainer further down.
            _tasksContainer = DailyUseTaskContainerBuilder.Build(false);

            // The service bus listener is used when scaling is enabled. Otherwise an on-premise
            // instance gets a hub listener built with its own customer and device id, and any
            // other instance gets one built with the flag true.
            _shopFloorNotificationsListener = ScalabilitySettings.Instance.SupportScalling ? (IShopFloorNotificationsHubListener) new ShopFloorNotificationsServiceBusHubListener(ScalabilitySettings.Instance.ServiceBusConnectionString) 
                : ConnectivitySettings.Instance.IsOnPremise ? new ShopFloorNotificationsHubListener(SecuritySettings.Instance.CustomerId, ConnectivitySettings.Instance.DeviceId) : new ShopFloorNotificationsHubListener(true);
            // The handlers are attached here, before ConnectAsync is ever called, so no
            // notification can arrive before they are in place.
            _shopFloorNotificationsListener.ForceSynchronization += ShopFloorNotificationsListenerForceSynchronizationEventHandler;
            _shopFloorNotificationsListener.NotifySynchronizationChanges += ShopFloorNotificationsListenerNotifySynchronizationChangesEventHandler;
            _shopFloorNotificationsListener.NotifyBeforeLock += ShopFloorNotificationsListenerNotifyBeforeLockEventHandler;
            _shopFloorNotificationsListener.RequireOnlineConfirmation += ShopFloorNotificationsListenerRequireOnlineConfirmationEventHandler;
            _shopFloorNotificationsListener.DemoToLiveTransationStarted += ShopFloorNotificationsListenerDemoToLiveTransationStartedEventHandler;
            _shopFloorNotificationsListener.DeleteCustomerStarted += ShopFloorNotificationsListenerDeleteCustomerStartedEventHandler;

            _workflowFactory = workflowContainer.Resolve<IWorkflowFactory>();
            _workerFactory = workflowContainer.Resolve<ISynchronizationWorkerFactory>();
        }

        /// <summary>
        /// The returned task is already completed. The connection runs on a pool thread, and any
        /// exception from ConnectAsync is caught and discarded there, so callers learn nothing
        /// about whether connecting succeeded. The token is not used.
        /// </summary>
        public Task StartListeningAsync(CancellationToken token)
        {
            var task = Task.Run(async () => { 
                try
                {
                    await _shopFloorNotificationsListener.ConnectAsync();

                } 
                catch
                {
                    
                }
            });

            return Task.CompletedTask;
        }

        private void ShopFloorNotificationsListenerRequireOnlineConfirmationEventHandler(object sender, ShopFloorNotificationEventArgs e)
        {
            var deviceId = e.DeviceId;
            var customerId = e.CustomerId;

            // Only an on-premise instance whose customer and device both match the notification
            // gets past this check. On a hosted instance every RequireOnlineConfirmation
            // notification is logged as meant for a different device.
            if (!ConnectivitySettings.Instance.IsOnPremise || ConnectivitySettings.Instance.IsOnPremise && (customerId != SecuritySettings.Instance.CustomerId 
                || deviceId != ConnectivitySettings.Instance.DeviceId))
            {
                StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(customerId, "RequireOnlineConfirmation", deviceId, e.UserName);
                return;
            }

            // Notification handlers are supposed to run asynchronously.
            var task = Task.Run(async () =>
            {
            });
        }

        private void ShopFloorNotificationsListenerNotifyBeforeLockEventHandler(object sender, ShopFloorNotificationEventArgs e)
        {
            var deviceId = e.DeviceId;
            var customerId = e.CustomerId;

            // A hosted instance skips the match check and handles locks for any customer and
            // device.
            if (ConnectivitySettings.Instance.IsOnPremise)
            {
                if (customerId != SecuritySettings.Instance.CustomerId || deviceId != ConnectivitySettings.Instance.DeviceId)
                {
                    StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(customerId, "NotifyBeforeLock", deviceId, e.UserName);
                    return;
                }
            }

            // The handler returns without waiting for this task, so the listener's thread is not
            // blocked by the client call.
            var task = Task.Run(() =>
            {
                // Runs on the pool thread, so the customer claim is applied to that thread's
                // principal before the notification client is called.
                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(customerId);

                DailyUseNotificationClient.Instance.NotifyNotifyDeviceLocked(e.DeviceId, e.CustomerId);
            });
        }

        private void ShopFloorNotificationsListenerNotifySynchronizationChangesEventHandler(object sender, DeviceNotifySynchronizationChangesEventArgs e)
        {
            var deviceId = e.DeviceId;
            var customerId = e.CustomerId;
            var _ = e.UserName;

            if (ConnectivitySettings.Instance.IsOnPremise)
            {
                if (customerId != SecuritySettings.Instance.CustomerId || deviceId != ConnectivitySettings.Instance.DeviceId)
                {
                    StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(customerId, "NotifySynchronizationChanges", deviceId, _);
                    return;
                }
            }

            // Logged on the listener's thread, before the task is queued in the background.
            StockEventSource.DailyUseInstanceLog.SynchronizeChangesNotifiedFromAdminPortal(customerId, deviceId);

            var task = Task.Run(async () =>
            {
                using (var tasksScope = _tasksContainer.BeginLifetimeScope())
                {
                    // DateTimeOffset.MinValue as scheduled time puts the task at the earliest
                    // possible time.
                    tasksScope.Resolve<ITasksService>().AddSynchronizeTask(customerId, deviceId, scheduledTime: DateTimeOffset.MinValue);
                }
            });
        }

        private void ShopFloorNotificationsListenerForceSynchronizationEventHandler(object sender, DeviceForceSynchronizationEventArgs e)
        {
            var deviceId = e.DeviceId;
            var customerId = e.CustomerId;
            var userName = e.UserName;
            var changesOnly = e.ChangesOnly;

            if (ConnectivitySettings.Instance.IsOnPremise)
            {
                if(e.CustomerId != SecuritySettings.Instance.CustomerId || e.DeviceId != ConnectivitySettings.Instance.DeviceId)
                {
                    StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(e.CustomerId, "ForceSynchronization", e.DeviceId, e.UserName);
                    return;
                }
            }

            var task = Task.Run(() =>
            {
                // GetOrAdd builds the throttle only for a new pair. The callback captures
                // customerId and deviceId from that first call, which are the same values as the
                // key. User name and changesOnly travel with each Signal.
                _forcedSynchronizationThrottles.GetOrAdd((customerId, deviceId), 
                        _ => new WindowedThrottle<(string userName, bool changesOnly)>(ForceSynchronizationThrottleTime, param =>
                            {
                                // A forced synchronization is scheduled only if
                                // CancelSynchronization allows it. Otherwise the refusal is logged
                                // and nothing is queued.
                                if (CancelSynchronization(customerId, deviceId))
                                {
                                    ForceSynchronization(customerId, deviceId, param.userName, param.changesOnly);
                                }
                                else
                                {
                                    StockEventSource.DailyUseInstanceLog.InitialSynchronizationCannotBeCancelled(customerId, deviceId);
                                }
                            }))
                    .Signal((userName, changesOnly));


            });
        }

        /// <summary>
        /// Schedules three forced tasks in order: device synchronization, matching items, and
        /// policies. If any Add call throws, the tasks after it are not added, the success log is
        /// skipped, and the exception text is logged instead of being rethrown.
        /// </summary>
        private void ForceSynchronization(int customerId, string deviceId, string userName, bool changesOnly)
        {
            StockEventSource.DailyUseInstanceLog.SynchronizationForcedFromAdminPortal(customerId, deviceId, changesOnly);

            try
            {
                // Adds the current Unix-second count to DateTimeOffset.MinValue. For example,
                // 1,000,000,000 seconds gives about 31.7 years past MinValue. The result is far in
                // the past yet still rises each second. The device and policies tasks use it,
                // while the matching-items task uses the real UtcNow.
                var next = DateTimeOffset.MinValue.AddSeconds(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

                using (ILifetimeScope tasksScope = _tasksContainer.BeginLifetimeScope())
                {
                    tasksScope.Resolve<ITasksService>().AddForcedSynchronizeTask(customerId, deviceId, userName, changesOnly, next);
                }

                using (ILifetimeScope tasksScope = _tasksContainer.BeginLifetimeScope())
                {
                    tasksScope.Resolve<ITasksService>().AddForcedSynchronizeMatchingItemsTask(changesOnly, DateTimeOffset.UtcNow);
                }

                using (ILifetimeScope tasksScope = _tasksContainer.BeginLifetimeScope())
                {
                    tasksScope.Resolve<ITasksService>().AddForcedSynchronizePoliciesTask(next);
                }

                // Only reached when all three tasks were added. The logged time is that shifted
                // value, not the wall-clock time.
                StockEventSource.DailyUseInstanceLog.DeviceSynchronizationScheduled(customerId, deviceId, next.ToString());
            }
            catch (Exception e)
            {
                StockEventSource.DailyUseInstanceLog.DeviceSynchronizationSchedulingFailed(customerId, deviceId, e.ToString());
            }
        }

        /// <summary>
        /// Returns true when no worker exists for the pair, or when the worker's
        /// InitialSynchronizationCompleted is null (no cancel is made). It also returns true when
        /// that flag is true, after calling CancelRun. It returns false only when a worker exists
        /// and the flag is false.
        /// </summary>
        private bool CancelSynchronization(int customerId, string deviceId)
        {
            if (_workerFactory.TryGet(customerId, deviceId, out var worker))
            {
                if (worker.InitialSynchronizationCompleted == null)
                {
                    return true;
                }

                if (worker.InitialSynchronizationCompleted.Value)
                {
                    worker.CancelRun();
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }
 
        private void ShopFloorNotificationsListenerDemoToLiveTransationStartedEventHandler(object sender,
            DemoToLiveTransitionShopFloorNotificationEventArgs e)
        {
            //Demo to live
            if (ConnectivitySettings.Instance.IsOnPremise && e.CustomerId != SecuritySettings.Instance.CustomerId)
            {
                StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(e.CustomerId, "DemoToLiveTransitionStarted", String.Empty, e.UserName);
                return;
            }

            var task = Task.Run(() =>
            {
                StockEventSource.DailyUseInstanceLog.TransitionFromDemoToLiveNotificationReceived(e.CustomerId, e.UserName, e.TransitionType?.ToString());

                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(e.CustomerId); 
                DailyUseNotificationClient.Instance.NotifyDemoToLiveTransitionStarted(e.CustomerId, e.UserName);

                // A missing or non-numeric TransitionType reads as 0, a type that deletes nothing.
                int.TryParse(e.TransitionType?.ToString(), out var transitionType);
                // The workflow runs to the end on the pool thread with CancellationToken.None, so
                // nothing in this class can stop it.
                _workflowFactory
                    .GetDemoToLiveTransitionWorkflow(e.CustomerId, e.UserName, transitionType)
                    .Execute(CancellationToken.None);
            });
        }

        private void ShopFloorNotificationsListenerDeleteCustomerStartedEventHandler(object sender, DeleteCustomerShopFloorNotificationEventArgs e)
        {
            //Delete customer
            if (ConnectivitySettings.Instance.IsOnPremise)
            {
                StockEventSource.DailyUseInstanceLog.NotificationForDifferentDeviceReceived(e.CustomerId, "DeleteCustomerStarted", String.Empty, e.UserName);
                return;
            }

            var task = Task.Run(() =>
            {
                StockEventSource.DailyUseInstanceLog.DeleteCustomerNotificationReceived(e.CustomerId, e.UserName);

                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(e.CustomerId);

                // Runs on the pool thread after the customer claim is applied, with
                // CancellationToken.None.
                _workflowFactory.GetDeleteCustomerWorkflow(e.CustomerId, e.UserName, 0)
                    .Execute(CancellationToken.None);
            });
        }

        public void Dispose()
        {
            // Detaches all six handlers before the listener is disposed, so no handler is called
            // on this object during or after disposal.
            if (_shopFloorNotificationsListener != null) {
                _shopFloorNotificationsListener.ForceSynchronization -= ShopFloorNotificationsListenerForceSynchronizationEventHandler;
                _shopFloorNotificationsListener.NotifySynchronizationChanges -= ShopFloorNotificationsListenerNotifySynchronizationChangesEventHandler;
                _shopFloorNotificationsListener.NotifyBeforeLock -= ShopFloorNotificationsListenerNotifyBeforeLockEventHandler;
                _shopFloorNotificationsListener.RequireOnlineConfirmation -= ShopFloorNotificationsListenerRequireOnlineConfirmationEventHandler;
                _shopFloorNotificationsListener.DemoToLiveTransationStarted -= ShopFloorNotificationsListenerDemoToLiveTransationStartedEventHandler;
                _shopFloorNotificationsListener.DeleteCustomerStarted -= ShopFloorNotificationsListenerDeleteCustomerStartedEventHandler;
            }

            _shopFloorNotificationsListener?.Dispose();
        }
    }
}
