/*
 * Exposes this service's health endpoint by inheriting HealthController unchanged.
 */
using Eldatix.TorvaNia.Application;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    public class DailyUseNotificationHealthController : HealthController
    {
    }
}
