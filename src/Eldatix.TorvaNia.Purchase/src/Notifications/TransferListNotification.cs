namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Notification about a transfer list between satellite and central stocks. It does not derive
    /// from PurchaseNotificationBase, so it has no order or vendor fields.
    /// </summary>
    public class TransferListNotification
    {
        /// <summary>
        /// Name of the device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Name of script (scheduled script name).
        /// </summary>
        public string ScriptName { get; set; }

        /// <summary>
        /// Name of the satellite stock.
        /// </summary>
        public string SatelliteStockName { get; set; }

        /// <summary>
        /// Name of the central stock.
        /// </summary>
        public string CentralStockName { get; set; }

        /// <summary>
        /// Username that initiated the script.
        /// </summary>
        public string UserName { get; set; }
    }
}
