using System;

namespace Eldatix.TorvaNia.Notifications.Client.Events
{
    /// <summary>
    /// Represents a delete customer shop floor notification event argument class.
    /// </summary>
    public sealed class DeleteCustomerShopFloorNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// This class derives directly from EventArgs, so unlike the shop-floor args it carries no
        /// DeviceId.
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// Initiating User
        /// </summary>
        public string UserName { get; set; }
    }
}
