/*
 * Schema migration that adds a required CanSetupLocations flag to
 * AccessControl.AccessPermissionView; Down drops it, losing any stored values.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class accessPermissionView_canSetupLocations : DbMigration
    {
        public override void Up()
        {
            // The false default fills rows that already exist, which lets the column be
            // non-nullable.
            AddColumn("AccessControl.AccessPermissionView", "CanSetupLocations", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanSetupLocations");
        }
    }
}
