/*
 * Adds the non-nullable boolean CanUpdateSfiApplication column to
 * AccessControl.AccessPermissionView without an explicit default value; Down drops the column and
 * its stored values.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UpdateSFIPermissionAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.AccessPermissionView", "CanUpdateSfiApplication", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanUpdateSfiApplication");
        }
    }
}
