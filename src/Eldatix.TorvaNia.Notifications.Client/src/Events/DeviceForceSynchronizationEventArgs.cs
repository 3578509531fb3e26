namespace Eldatix.TorvaNia.Notifications.Client.Events
{
    /// <summary>
    /// Represents a device force synchronization event argument class.
    /// </summary>
    public sealed class DeviceForceSynchronizationEventArgs : ShopFloorNotificationEventArgs
    {
        /// <summary>
        /// Indicates if only change sets are to be processed. 
        /// <para>false    - Start a full synchronization;</para> 
        /// <para>true     - Start a change synchronization only.</para>
        /// </summary>
        public bool ChangesOnly { get; set; }
    }
}
