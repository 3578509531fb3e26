namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Common fields for purchase notifications. The class is not abstract, so it can be built
    /// directly, and every field is optional text.
    /// </summary>
    public class PurchaseNotificationBase
    {
        /// <summary>
        /// External id of the order (maps IDOrderHead.OrderNo).
        /// </summary>
        public string ExternalOrderId { get; set; }

        /// <summary>
        /// Id of the vendor.
        /// </summary>
        public string VendorId { get; set; }

        /// <summary>
        /// Name of the vendor.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// Name of the stock.
        /// </summary>
        public string StockName { get; set; }

        /// <summary>
        /// Name of the trigger (which triggered the action).
        /// </summary>
        public string TriggerName { get; set; }

        /// <summary>
        /// Name of the device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Name of the customer.
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Name of script (scheduled script name).
        /// </summary>
        public string ScriptName { get; set; }

        /// <summary>
        /// Username that initiated the script.
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// Notification about a scrapped service item. Unlike the nullable count on
    /// ServiceItemModelBase, this count is a plain int, so unset reads as 0.
    /// </summary>
    public class ScrappedServiceItem : PurchaseNotificationBase
    {
        public string ItemId { get; set; }
        public int ScrappedQuantity { get; set; }
    }
}
