using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The notification settings of the items and the e-mails they send.
    /// </summary>
    public interface IItemNotificationService : IEntityService<ItemNotification>
    {
        void SendEmailItemNotification(string itemId, string deviceId, decimal? quantity, string unitOfMeasure, string notificationType, string username, string customerName);

        void SendInventoryEmail(string deviceId, ClientInventory inventory, string customerName, string dateTimeFormat, string timeZone, bool? adjustDaylight, bool? mandatoryReasonCodeForDiscrepancy);

        bool AddOrUpdateSingleItemNotification(ItemNotification itemNotification, string itemId);
    }
}
