/*
 * One message text with its NotificationType, listed under ItemNotificationMessagesView.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class NotificationMessageView
    {
        public string Message { get; set; }

        public NotificationType Type { get; set; }
    }
}
