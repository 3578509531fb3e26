/*
 * Issues shop-floor synchronization and lifecycle notifications through the inherited
 * GetNotificationAsync rather than PostNotification. The base receives the administration base
 * URI, the admin-portal token provider and the path list in AllApis. Each method builds its
 * relative path and query string by hand, URL-encoding device ids and the user name read from the
 * current thread's principal. It returns the resulting Task without awaiting it.
 */
using System.Linq;
using System.Threading.Tasks;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public sealed class ShopFloorNotificationsClient : NotificationClientBase, IShopFloorNotificationsClient
    {
        /// <summary>
        /// "ShopFloorNotifications" always comes first, followed by any configured alternative
        /// paths. A null setting counts as none, so the array holds at least one entry. It must
        /// stay above _instance because Instance's initializer runs the constructor, which reads
        /// AllApis.
        /// </summary>
        private static readonly string[] AllApis = new[] { "ShopFloorNotifications" }
            .Concat(ConnectivitySettings.Instance.SignalRCoreHubAlternativePaths ?? Enumerable.Empty<string>())
            .ToArray();

        private static readonly System.Lazy<IShopFloorNotificationsClient> _instance =
            new System.Lazy<IShopFloorNotificationsClient>(() => new ShopFloorNotificationsClient());

        public static new IShopFloorNotificationsClient Instance = _instance.Value;

        public ShopFloorNotificationsClient()
            : base(ConnectivitySettings.Instance.AdministrationBaseUri, TokenProviderFactory.AdminPortalInstance, AllApis)
        {
        }

        /// <summary>
        /// Sends an asynchronous notification to force synchronization for a specific device id.
        /// You can also specify whether shop floor should sync to the cloud or from the cloud.
        /// </summary>
        /// <param name="deviceId">The identifier of the device to be synchronized.</param>
        public Task ForceSynchronizationAsync(string deviceId, bool? isCloud = null, bool changesOnly = false)
        {
            // A null isCloud leaves the isCloud parameter out entirely. Otherwise the bool
            // interpolates as True or False, so a false value gives &isCloud=False, and
            // changesOnly is written the same way.
            if (isCloud == null)
            {
                return GetNotificationAsync($"/ShopFloorNotifications/ForceSynchronization?deviceId={System.Net.WebUtility.UrlEncode(deviceId)}&userName={System.Net.WebUtility.UrlEncode(System.Threading.Thread.CurrentPrincipal.GetUserName())}&changesOnly={changesOnly}");
            }

            return GetNotificationAsync($"/ShopFloorNotifications/ForceSynchronization?deviceId={System.Net.WebUtility.UrlEncode(deviceId)}&userName={System.Net.WebUtility.UrlEncode(System.Threading.Thread.CurrentPrincipal.GetUserName())}&changesOnly={changesOnly}&isCloud={isCloud}");
        }

        public Task NotifySynchronizationChangesAsync(string deviceId, bool isCloud, long syncStart, long syncEnd)
        {
            // No user name is sent here, and syncStart and syncEnd are written as plain numbers,
            // so 100 and 250 give &syncStart=100&syncEnd=250.
            return GetNotificationAsync($"/ShopFloorNotifications/NotifySynchronizationChanges?deviceId={System.Net.WebUtility.UrlEncode(deviceId)}&isCloud={isCloud}&syncStart={syncStart}&syncEnd={syncEnd}");
        }

        public Task RequireOnlineConfirmationAsync(string deviceId)
        {
            return GetNotificationAsync($"/ShopFloorNotifications/RequireOnlineConfirmation?deviceId={System.Net.WebUtility.UrlEncode(deviceId)}&userName={System.Net.WebUtility.UrlEncode(System.Threading.Thread.CurrentPrincipal.GetUserName())}");
        }

        public Task DemoToLiveTransationStartedAsync(object transitionType)
        {
            // transitionType is inserted through its ToString without URL encoding, unlike the
            // user name beside it.
            return GetNotificationAsync($"/ShopFloorNotifications/DemoToLiveTransationStarted?transitionType={transitionType}&userName={System.Net.WebUtility.UrlEncode(System.Threading.Thread.CurrentPrincipal.GetUserName())}");
        }

        public Task DeleteCustomerStartedAsync(int customerId)
        {
            // customerId is an int, so it is written as digits without encoding.
            return GetNotificationAsync($"/ShopFloorNotifications/DeleteCustomerStarted?customerId={customerId}&userName={System.Net.WebUtility.UrlEncode(System.Threading.Thread.CurrentPrincipal.GetUserName())}");
        }
    }
}
