/*
 * Groups notification messages under one item, repeating the item's id, external id, name and
 * description beside the Messages collection.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemNotificationMessagesView
    {
        public string ItemId { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public string ItemDescription { get; set; }

        public ICollection<NotificationMessageView> Messages { get; set; }
    }
}
