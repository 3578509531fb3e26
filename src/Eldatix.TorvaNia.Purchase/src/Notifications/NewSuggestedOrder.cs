namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Notification about a suggested order, whose state is free text.
    /// </summary>
    public class NewSuggestedOrder : PurchaseNotificationBase
    {
        /// <summary>
        /// Gets or sets the state of the suggested order.
        /// </summary>
        public string OrderState { get; set; }
    }
}
