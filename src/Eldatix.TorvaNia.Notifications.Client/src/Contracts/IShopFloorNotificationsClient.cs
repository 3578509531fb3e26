/*
 * Declares asynchronous calls toward shop-floor devices for synchronization, online confirmation,
 * demo-to-live transition and customer deletion.
 */
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IShopFloorNotificationsClient
    {
        /// <summary>
        /// A caller that passes only deviceId gets isCloud null and changesOnly false.
        /// </summary>
        Task ForceSynchronizationAsync(string deviceId, bool? isCloud = null, bool changesOnly = false);

		Task NotifySynchronizationChangesAsync(string deviceId, bool isCloud, long syncStart, long syncEnd);

		Task RequireOnlineConfirmationAsync(string deviceId);

        Task DemoToLiveTransationStartedAsync(object transitionType);

        Task DeleteCustomerStartedAsync(int customerId);
    }
}
