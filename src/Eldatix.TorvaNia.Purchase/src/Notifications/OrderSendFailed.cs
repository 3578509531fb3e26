using System.Collections.Generic;

namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Notification that sending an order failed, listing the intended targets.
    /// </summary>
    public class OrderSendFailed : PurchaseNotificationBase
    {
        /// <summary>
        /// Gets or sets a list of integration channels when the order will be send.
        /// </summary>
        public ICollection<string> Targets { get; set; }
    }
}
