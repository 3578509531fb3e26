namespace Eldatix.TorvaNia.Notifications.Client.Events
{
    /// <summary>
    /// Represents a shop floor notification event argument class.
    /// </summary>
    public sealed class DeviceNotifySynchronizationChangesEventArgs : ShopFloorNotificationEventArgs
    {
        /// <summary>
        /// Synchronization data start timestamp (in UTC ticks).
        /// </summary>
        public long SyncStart { get; set; }
        /// <summary>
        /// Synchronization data end timestamp (in UTC ticks).
        /// </summary>
        public long SyncEnd { get; set; }
    }
}
