/*
 * Adds a required IsSynchronizationInProgress flag to the device information table, and Down drops
 * it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class DeviceInformationUpdated : DbMigration
    {
        public override void Up()
        {
            // The false default fills existing rows, which lets a non-null column be added.
            AddColumn("Stock.DeviceInformation", "IsSynchronizationInProgress", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceInformation", "IsSynchronizationInProgress");
        }
    }
}
