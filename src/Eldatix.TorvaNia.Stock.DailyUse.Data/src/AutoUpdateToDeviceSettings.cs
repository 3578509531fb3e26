/*
 * Schema migration that adds two nullable integer columns to Stock.DeviceSettings and sets
 * ShouldAutoUpdate to 0 on every existing row; Down drops both columns but leaves that flag as it
 * is.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class AutoUpdateToDeviceSettings : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.DeviceSettings", "AutoUpdateAtHours", c => c.Int());
            AddColumn("Stock.DeviceSettings", "AutoUpdateAtMinutes", c => c.Int());

            Sql("update [Stock].[DeviceSettings] set [ShouldAutoUpdate] = 0");
        }
        
        public override void Down()
        {
            // Drops the columns in the reverse of the order Up added them.
            DropColumn("Stock.DeviceSettings", "AutoUpdateAtMinutes");
            DropColumn("Stock.DeviceSettings", "AutoUpdateAtHours");
        }
    }
}
