/*
 * Deletes all item notifications and resets each device's last synchronization time; Down does
 * nothing.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class ItemNotificationClearBecauseItemUniqueIndexAddedOnAP : DbMigration
    {
        public override void Up()
        {
            Sql("delete from [Stock].[ItemNotification]");
            // No WHERE clause, so every device row is reset.
            Sql("update [Stock].[DeviceInformation] set [LastSynchronizedOn] = null");
        }
        
        public override void Down()
        {
        }
    }
}
