using System;

namespace Eldatix.TorvaNia.Purchase.Notifications
{
    /// <summary>
    /// Notification that a script run produced no order, identified by script type and run time.
    /// </summary>
    public class NoOrderGenerated : PurchaseNotificationBase
    {
        /// <summary>
        /// Gets or sets type of the script.
        /// </summary>
        public string ScriptType { get; set; }

        /// <summary>
        /// Gets or sets the script run time.
        /// </summary>
        public DateTimeOffset ScriptRunTime { get; set; }
    }
}
