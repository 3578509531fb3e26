/*
 * Schema migration that adds an optional HardwareInfo text column to Stock.DeviceInformation and
 * removes it again on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeviceInformation_HardwareInfo : DbMigration
    {
        public override void Up()
        {
            // Nullable string of up to 400 characters, so existing rows get null and need no
            // backfill.
            AddColumn("Stock.DeviceInformation", "HardwareInfo", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            // Dropping the column discards any stored hardware text.
            DropColumn("Stock.DeviceInformation", "HardwareInfo");
        }
    }
}
