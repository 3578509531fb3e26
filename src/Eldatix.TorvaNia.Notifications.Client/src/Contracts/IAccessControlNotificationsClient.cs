/*
 * Declares one notification that invalidates a set of user names within a single customer.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IAccessControlNotificationsClient
    {
        void NotifyManyUsersInvalidated(int customerId, IReadOnlyCollection<string> userNames);
    }
}
