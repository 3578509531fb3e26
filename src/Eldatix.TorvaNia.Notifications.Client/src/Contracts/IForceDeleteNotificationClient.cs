/*
 * Declares completion and failure notifications for a user's force delete; failures carry a reason
 * message.
 */
namespace Eldatix.TorvaNia.Notifications.Client.Contracts
{
    public interface IForceDeleteNotificationClient
    {
        void NotifyForceDeleteCompleted(string userName);

        void NotifyForceDeleteFailed(string userName, string reasonMessage);
    }
}
