/*
 * Schema migration that adds synchronization tracking to devices and a creation timestamp to
 * events. Down drops the four columns in reverse order of Up.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Device_DynamicSynchronization : DbMigration
    {
        public override void Up()
        {
            // Both timestamp columns are nullable DateTimeOffset with precision 7 (100-nanosecond
            // ticks), so existing devices start with no recorded synchronization.
            AddColumn("Stock.DeviceInformation", "SfiChangesLastSynchronizedOn", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.DeviceInformation", "ApChangesLastSynchronizedOn", c => c.DateTimeOffset(precision: 7));
            // Non-nullable, so the default of 0 is what fills every existing settings row.
            AddColumn("Stock.DeviceSettings", "SynchronizationType", c => c.Int(nullable: false, defaultValue: 0));
            // Nullable, so events created before this migration keep a null CreatedOn.
            AddColumn("Stock.Event", "CreatedOn", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.Event", "CreatedOn");
            DropColumn("Stock.DeviceSettings", "SynchronizationType");
            DropColumn("Stock.DeviceInformation", "ApChangesLastSynchronizedOn");
            DropColumn("Stock.DeviceInformation", "SfiChangesLastSynchronizedOn");
        }
    }
}
