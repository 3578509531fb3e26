/*
 * Declares a notification that a customer's demo data was cleaned.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IDemoConversionNotificationClient
    {
        void NotifyDemoDataCleaned(int customerId);
    }
}
