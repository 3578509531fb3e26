/*
 * Daily-use notification service that combines the item notification, entity and read-only
 * contracts. It reads notification messages filtered by type, either for a set of item ids or for
 * one action list, and sends comment emails.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemNotificationService : IItemNotificationService, IEntityService<ItemNotification>, IReadOnlyService<ItemNotification>
    {
        IReadOnlyCollection<ItemNotificationMessagesView> GetNotificationMessages(IReadOnlyCollection<string> itemIds, IReadOnlyCollection<NotificationType> types);
        IReadOnlyCollection<ItemNotificationMessagesView> GetActionListNotificationMessages(string listId, IReadOnlyCollection<NotificationType> types);
        void SendCommentEmail(string operation, string deviceId, string[] itemIds, string comment);
    }
}
