/*
 * Notification messages about the outcome of synchronization and about device locking, with fixed
 * numeric values.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public enum NotificationMessage
    {
        SynchronizationCompleted = 0,
        SynchronizationFailed = 1,
        DeviceIsLocked = 2,
        DeviceIsAboutToBeLocked = 3
    }
}
