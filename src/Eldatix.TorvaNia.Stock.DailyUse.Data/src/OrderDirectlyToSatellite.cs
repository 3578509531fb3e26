/*
 * Migration that adds a non-null OrderDirectlyToSatellite flag to both item-device assignment
 * tables. The false default fills existing rows, which is what lets a NOT NULL column be added to
 * a table that already holds data.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class OrderDirectlyToSatellite : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ItemDeviceAssignment", "OrderDirectlyToSatellite", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.DailyUseItemDeviceAssignment", "OrderDirectlyToSatellite", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            // Down drops the columns in the reverse of the order Up added them.
            DropColumn("Stock.DailyUseItemDeviceAssignment", "OrderDirectlyToSatellite");
            DropColumn("Stock.ItemDeviceAssignment", "OrderDirectlyToSatellite");
        }
    }
}
