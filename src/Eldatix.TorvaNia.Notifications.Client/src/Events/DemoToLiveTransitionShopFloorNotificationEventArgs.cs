using System;

namespace Eldatix.TorvaNia.Notifications.Client.Events
{
    /// <summary>
    /// Represents a demo to live transition shop floor notification event argument class.
    /// </summary>
    public sealed class DemoToLiveTransitionShopFloorNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Customer being transitioned. Like the delete args, this class derives directly from
        /// EventArgs and has no DeviceId.
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// Initiating User
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Transition type, kept as an object so that no type references are needed.
        /// </summary>
        public object TransitionType { get; set; }

    }
}
