/*
 * Adds a non-null ShowOccupiedLocationsDuringAssign device setting where existing rows get false;
 * Down drops the column again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class deviceSettings_showOccupiedLocations : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.DeviceSettings", "ShowOccupiedLocationsDuringAssign", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceSettings", "ShowOccupiedLocationsDuringAssign");
        }
    }
}
