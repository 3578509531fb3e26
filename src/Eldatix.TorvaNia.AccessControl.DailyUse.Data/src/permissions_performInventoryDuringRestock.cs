/*
 * Adds a non-null CanPerformInventoryDuringRestock flag to AccessControl.AccessPermissionView;
 * Down drops it.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class permissions_performInventoryDuringRestock : DbMigration
    {
        public override void Up()
        {
            // The default of false fills every existing row, so no existing permission set gains
            // the flag.
            AddColumn("AccessControl.AccessPermissionView", "CanPerformInventoryDuringRestock", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanPerformInventoryDuringRestock");
        }
    }
}
