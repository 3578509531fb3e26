/*
 * Declares a disposable listener with an event named after each call of
 * IShopFloorNotificationsClient, plus NotifyBeforeLock. ConnectAsync is its only method.
 */
using System;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Notifications.Client.Events;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IShopFloorNotificationsHubListener : IDisposable
    {
        event EventHandler<DeviceForceSynchronizationEventArgs> ForceSynchronization;
        event EventHandler<DeviceNotifySynchronizationChangesEventArgs> NotifySynchronizationChanges;
        /// <summary>
        /// NotifyBeforeLock and RequireOnlineConfirmation share the plain
        /// ShopFloorNotificationEventArgs, while the other events use their own argument types.
        /// </summary>
        event EventHandler<ShopFloorNotificationEventArgs> NotifyBeforeLock;
        event EventHandler<ShopFloorNotificationEventArgs> RequireOnlineConfirmation;
        event EventHandler<DemoToLiveTransitionShopFloorNotificationEventArgs> DemoToLiveTransationStarted; 
        event EventHandler<DeleteCustomerShopFloorNotificationEventArgs> DeleteCustomerStarted; 

        Task ConnectAsync();
    }
}
