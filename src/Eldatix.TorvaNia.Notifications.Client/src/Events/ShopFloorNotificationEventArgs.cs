using System;

namespace Eldatix.TorvaNia.Notifications.Client.Events
{
    /// <summary>
    /// Represents a shop floor notification event argument base class.
    /// </summary>
    public class ShopFloorNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Both device synchronization argument classes inherit DeviceId, UserName and CustomerId
        /// from here.
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// Initiating User
        /// </summary>
        public string UserName { get; set; }
        public int CustomerId { get; set; }
    }
}
