/*
 * Maps ItemNotification to Stock.ItemNotification by flattening eleven notification sections into
 * one row. Each section is a nested object holding IsEmail, IsNotification and
 * NotificationMessage. Without HasColumnName, Entity Framework would name these columns with an
 * underscore, for example Pick_IsEmail. The explicit names join the section and field with no
 * separator, for example PickIsEmail. Every section message is capped at 400 characters. The row
 * also stores a recipient address string and belongs to one required Item.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     ItemNotification entity configuration.
    /// </summary>
    public class ItemNotificationMap : EntityTypeConfiguration<ItemNotification>
    {
        public ItemNotificationMap()
        {
            this.ConfigureAsSyncEntity();
            // The same three-column pattern repeats for every section below. A new section needs
            // all three lines so its columns follow this naming scheme.
            this.Property(x => x.Pick.IsEmail).HasColumnName("PickIsEmail");
            this.Property(x => x.Pick.IsNotification).HasColumnName("PickIsNotification");
            // For example, a Pick message of 401 characters fails validation on save.
            this.Property(x => x.Pick.NotificationMessage).HasColumnName("PickNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.Return.IsEmail).HasColumnName("ReturnIsEmail");
            this.Property(x => x.Return.IsNotification).HasColumnName("ReturnIsNotification");
            this.Property(x => x.Return.NotificationMessage).HasColumnName("ReturnNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.Purchase.IsEmail).HasColumnName("PurchaseIsEmail");
            this.Property(x => x.Purchase.IsNotification).HasColumnName("PurchaseIsNotification");
            this.Property(x => x.Purchase.NotificationMessage).HasColumnName("PurchaseNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.GoodsReceived.IsEmail).HasColumnName("GoodsReceivedIsEmail");
            this.Property(x => x.GoodsReceived.IsNotification).HasColumnName("GoodsReceivedIsNotification");
            this.Property(x => x.GoodsReceived.NotificationMessage).HasColumnName("GoodsReceivedNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.Scrap.IsEmail).HasColumnName("ScrapIsEmail");
            this.Property(x => x.Scrap.IsNotification).HasColumnName("ScrapIsNotification");
            this.Property(x => x.Scrap.NotificationMessage).HasColumnName("ScrapNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.PickForService.IsEmail).HasColumnName("PickForServiceIsEmail");
            this.Property(x => x.PickForService.IsNotification).HasColumnName("PickForServiceIsNotification");
            // This section's column name is long enough that the call is split across several
            // lines, but the rule is the same as for the other sections.
            this.Property(x => x.PickForService.NotificationMessage)
                .HasColumnName("PickForServiceNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.RestockFromService.IsEmail).HasColumnName("RestockFromServiceIsEmail");
            this.Property(x => x.RestockFromService.IsNotification).HasColumnName("RestockFromServiceIsNotification");
            this.Property(x => x.RestockFromService.NotificationMessage)
                .HasColumnName("RestockFromServiceNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.LoanTime.IsEmail).HasColumnName("LoanTimeIsEmail");
            this.Property(x => x.LoanTime.IsNotification).HasColumnName("LoanTimeIsNotification");
            this.Property(x => x.LoanTime.NotificationMessage).HasColumnName("LoanTimeNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.CriticalQuantity.IsEmail).HasColumnName("CriticalQuantityIsEmail");
            this.Property(x => x.CriticalQuantity.IsNotification).HasColumnName("CriticalQuantityIsNotification");
            this.Property(x => x.CriticalQuantity.NotificationMessage).HasColumnName("CriticalQuantityNotificationMessage")
                .HasMaxLength(400);
            this.Property(x => x.CommentOnPickReturnRestock.IsEmail).HasColumnName("CommentOnPickReturnRestockIsEmail");
            this.Property(x => x.CommentOnPickReturnRestock.IsNotification).HasColumnName("CommentOnPickReturnRestockIsNotification");
            this.Property(x => x.CommentOnPickReturnRestock.NotificationMessage).HasColumnName("CommentOnPickReturnRestockNotificationMessage")
                .HasMaxLength(400);

            // Inventory here refers to the notification section of that name, not the Inventory
            // entity mapped elsewhere.
            this.Property(x => x.Inventory.IsEmail).HasColumnName("InventoryIsEmail");
            this.Property(x => x.Inventory.IsNotification).HasColumnName("InventoryIsNotification");
            this.Property(x => x.Inventory.NotificationMessage).HasColumnName("InventoryNotificationMessage")
                .HasMaxLength(400);

            // RecipientsAddress holds up to 2048 characters in a single column.
            this.Property(x => x.RecipientsAddress).HasMaxLength(2048);
            // ItemInternalId is the foreign key, and the Item side exposes the rows through its
            // ItemNotification collection.
            this.HasRequired(x => x.Item)
                .WithMany(x => x.ItemNotification).HasForeignKey(x => x.ItemInternalId);

            // ItemId is a separate required string of up to 50 characters, stored next to the
            // ItemInternalId key.
            this.Property(x => x.ItemId).HasMaxLength(50).IsRequired();

            this.ToTable("ItemNotification", "Stock");
        }
    }
}
