/*
 * Posts the notice that a customer's demo data was cleaned. It wraps the customer id in a
 * NumberParameter and sends it to the DemoConversionNotifications controller under the method's
 * own name.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    using System;

    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Parameters;

    public class DemoConversionNotificationClient : AdministrationNotificationClientBase, IDemoConversionNotificationClient
    {
        private static readonly Lazy<IDemoConversionNotificationClient> _instance = new Lazy<IDemoConversionNotificationClient>(() => new DemoConversionNotificationClient(), true);

        public static IDemoConversionNotificationClient Instance = _instance.Value;

        public DemoConversionNotificationClient()
            : base("DemoConversionNotifications")
        {
        }

        /// <summary>
        /// Through CallerMemberName the route resolves to
        /// "/DemoConversionNotifications/NotifyDemoDataCleaned".
        /// </summary>
        public void NotifyDemoDataCleaned(int customerId)
        {
            this.PostNotification(new NumberParameter{Number = customerId});
        }
    }
}
