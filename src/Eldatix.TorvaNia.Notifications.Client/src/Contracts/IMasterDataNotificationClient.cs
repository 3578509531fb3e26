/*
 * Declares bulk change notifications for vendors and manufacturers, each scoped to one customer
 * and given as a read-only collection.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IMasterDataNotificationClient
    {
        void NotifyManyVendorsChanged(int customerId, IReadOnlyCollection<string> vendors);

        void NotifyManyManufacturersChanged(int customerId, IReadOnlyCollection<string> manufacturers);
    }
}
