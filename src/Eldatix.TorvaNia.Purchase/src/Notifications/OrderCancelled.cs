namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Represents a message about an order that is cancelled.
    /// </summary>
    public class OrderCancelled : PurchaseNotificationBase
    {
    }
}
