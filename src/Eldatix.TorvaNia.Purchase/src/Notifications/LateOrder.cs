using System;

namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Represents a message about an order that is returned after the expected date.
    /// </summary>
    public class LateOrder : PurchaseNotificationBase
    {
        /// <summary>
        /// Gets or sets expected delivery date of the order.
        /// </summary>
        public DateTimeOffset ExpectedDate { get; set; }
    }
}
