/*
 * Holds one last-sent timestamp, DateTime.MinValue until set, which HealthCheck compares client
 * event times against.
 */
using System;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    public class LastSentNotificationsService
    {
        private DateTime _lastSent = DateTime.MinValue;

        public void SetLastSent(DateTime lastSent)
        {
            _lastSent = lastSent;
        }

        public DateTime GetLastSent()
        {
            return _lastSent;
        }
    }
}
