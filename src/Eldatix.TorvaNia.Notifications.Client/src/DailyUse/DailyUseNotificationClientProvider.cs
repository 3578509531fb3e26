/*
 * Returns the shared, lazily created DailyUseNotificationClient.Instance, so every Get call yields
 * the same client.
 */
namespace Eldatix.TorvaNia.Notifications.Client.DailyUse
{
    using Contracts;

    public class DailyUseNotificationClientProvider : IDailyUseNotificationClientProvider
    {
        public IDailyUseNotificationClient Get()
        {
            return DailyUseNotificationClient.Instance;
        }
    }
}
