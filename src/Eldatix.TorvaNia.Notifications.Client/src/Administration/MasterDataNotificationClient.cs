/*
 * Publishes master-data change notifications for a customer. Each method copies a string
 * collection into an object array and posts it with the customer id and its own method name
 * through the inherited PostNotification, under the "MasterDataNotifications" name given to the
 * base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Parameters;

namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    public class MasterDataNotificationClient : AdministrationNotificationClientBase, IMasterDataNotificationClient
    {
        private static readonly Lazy<IMasterDataNotificationClient> _instance =
            new Lazy<IMasterDataNotificationClient>(() => new MasterDataNotificationClient());

        public static new IMasterDataNotificationClient Instance = _instance.Value;

        public MasterDataNotificationClient()
            : base("MasterDataNotifications")
        {
        }

        public void NotifyManyVendorsChanged(int customerId, IReadOnlyCollection<string> vendors)
        {
            // ToArray<object> compiles because IEnumerable<string> converts covariantly to
            // IEnumerable<object>. It copies the values into a new object[], and a null vendors
            // throws ArgumentNullException before anything is posted.
            this.PostNotification<ObjectArrayCustomerParameter>(new ObjectArrayCustomerParameter
            {
                CustomerId = customerId,
                Data = vendors.ToArray<object>()
            }, nameof(NotifyManyVendorsChanged));
        }

        public void NotifyManyManufacturersChanged(int customerId, IReadOnlyCollection<string> manufacturers)
        {
            // Same shape as the vendor event, so only the method name tells a receiver which list
            // changed.
            this.PostNotification<ObjectArrayCustomerParameter>(new ObjectArrayCustomerParameter
            {
                CustomerId = customerId,
                Data = manufacturers.ToArray<object>()
            }, nameof(NotifyManyManufacturersChanged));
        }
    }
}
