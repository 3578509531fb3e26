/*
 * Declares a notification that a report export is ready for a user.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IReportingNotificationClient
    {
        void NotifyReportExportPrepared(string userName, object previewData);
    }
}
