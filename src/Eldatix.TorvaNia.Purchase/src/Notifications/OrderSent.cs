/*
 * Order-sent notification carrying integration channels and targets on top of the base
 * notification fields.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Purchase.Notifications
{
    public class OrderSent : PurchaseNotificationBase
    {
        public ICollection<string> IntegrationChannels { get; set; }

        public ICollection<string> Targets { get; set; }
    }
}
