/*
 * Configures ItemNotification for the synchronization base by passing it storage, validator and
 * type name, then registering the item ids, a recipients field and the same settings for each
 * event kind. Every block reads IsEmail, IsNotification and NotificationMessage from one nested
 * object. The eleven blocks, Pick through Inventory, differ only in which object they select.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemNotificationEntityConfiguration : SynchronizationEntityConfiguration<ItemNotification>
    {
        public ItemNotificationEntityConfiguration(IDataTransferStorage<ItemNotification> service, IEntityValidationService<ItemNotification> validator) 
            : base(service, validator, typeof(ItemNotification).Name)
        {
            // ItemId and ItemInternalId are both chained with IsRequired and are the only required
            // properties in this class. RecipientsAddress is registered without it.
            HasProperty(x => x.ItemId).IsRequired();
            HasProperty(x => x.ItemInternalId).IsRequired();
            HasProperty(x => x.RecipientsAddress);

            // Each event block keeps the order IsEmail, IsNotification, NotificationMessage.
            // Adding an event kind means adding three selectors on the matching nested object.
            HasProperty(x => x.Pick.IsEmail);
            HasProperty(x => x.Pick.IsNotification);
            HasProperty(x => x.Pick.NotificationMessage);
            
            HasProperty(x => x.Return.IsEmail);
            HasProperty(x => x.Return.IsNotification);
            HasProperty(x => x.Return.NotificationMessage);

            HasProperty(x => x.Purchase.IsEmail);
            HasProperty(x => x.Purchase.IsNotification);
            HasProperty(x => x.Purchase.NotificationMessage);

            HasProperty(x => x.GoodsReceived.IsEmail);
            HasProperty(x => x.GoodsReceived.IsNotification);
            HasProperty(x => x.GoodsReceived.NotificationMessage);

            HasProperty(x => x.Scrap.IsEmail);
            HasProperty(x => x.Scrap.IsNotification);
            HasProperty(x => x.Scrap.NotificationMessage);

            HasProperty(x => x.PickForService.IsEmail);
            HasProperty(x => x.PickForService.IsNotification);
            HasProperty(x => x.PickForService.NotificationMessage);

            HasProperty(x => x.RestockFromService.IsEmail);
            HasProperty(x => x.RestockFromService.IsNotification);
            HasProperty(x => x.RestockFromService.NotificationMessage);

            HasProperty(x => x.LoanTime.IsEmail);
            HasProperty(x => x.LoanTime.IsNotification);
            HasProperty(x => x.LoanTime.NotificationMessage);

            HasProperty(x => x.CriticalQuantity.IsEmail);
            HasProperty(x => x.CriticalQuantity.IsNotification);
            HasProperty(x => x.CriticalQuantity.NotificationMessage);

            HasProperty(x => x.CommentOnPickReturnRestock.IsEmail);
            HasProperty(x => x.CommentOnPickReturnRestock.IsNotification);
            HasProperty(x => x.CommentOnPickReturnRestock.NotificationMessage);

            HasProperty(x => x.Inventory.IsEmail);
            HasProperty(x => x.Inventory.IsNotification);
            // Inventory closes the eleven blocks. Unlike the Item configuration, this class
            // declares none of these nested objects with HasRequiredNestedProperty; they appear
            // only inside the property paths.
            HasProperty(x => x.Inventory.NotificationMessage);
        }
    }
}
