/*
 * Sends the admin-side notice that a set of user names for one customer is invalidated. It goes
 * through one lazily created shared instance. The call posts to a route the base class builds from
 * the controller name and this method's name.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Eldatix.TorvaNia.Notifications.Client.Contracts;
    using Eldatix.TorvaNia.Notifications.Parameters;

    public sealed class AccessControlNotificationsClient : AdministrationNotificationClientBase, IAccessControlNotificationsClient
    {
        private static readonly Lazy<IAccessControlNotificationsClient> LazyInstance = new Lazy<IAccessControlNotificationsClient>(() => new AccessControlNotificationsClient(), true);
        public static IAccessControlNotificationsClient Instance => LazyInstance.Value;

        private AccessControlNotificationsClient()
            : base("AccessControlNotifications")
        {
        }

        /// <summary>
        /// A null collection makes ToArray throw before anything is posted, while an empty one
        /// posts an empty Data array.
        /// </summary>
        public void NotifyManyUsersInvalidated(int customerId, IReadOnlyCollection<string> userNames)
        {
            var parameter = new ObjectArrayCustomerParameter
                                {
                                    CustomerId = customerId,
                                    Data = userNames.ToArray()
                                };

            this.PostNotification(parameter);
        }
    }
}
