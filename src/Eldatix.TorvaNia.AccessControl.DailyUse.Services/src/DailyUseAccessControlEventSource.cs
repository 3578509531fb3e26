using System;
using System.Diagnostics.Tracing;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.AccessControl.Crosscutting
{
    /// <summary>
    /// Events of the daily-use access-control services, reached through Log.
    /// </summary>
    public sealed class DailyUseAccessControlEventSource : EventSource
    {
        private static readonly Lazy<DailyUseAccessControlEventSource> Instance = new Lazy<DailyUseAccessControlEventSource>(() => new DailyUseAccessControlEventSource(), true);

        private DailyUseAccessControlEventSource() : base("TorvaNia-AccessControl-DailyUse-Events")
        {
            LogListener.RegisterEvents(this);
        }

        public static DailyUseAccessControlEventSource Log => Instance.Value;

        [Event(1, Message = "Customer {0}, device {1}: the login event of user {2} could not be stored in the shop floor interface: {3}", Level = EventLevel.Warning)]
        public void StoringLoginEventOnSFIFailed(int customerId, string deviceId, string userName, string exception)
        {
            WriteEvent(1, customerId, deviceId, userName, exception);
        }
    }
}
