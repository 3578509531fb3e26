/*
 * Adds a non-null CanPickPhaseInItems flag to AccessControl.AccessPermissionView; Down drops it
 * along with its values.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class accessPermission_pickPhaseInItems : DbMigration
    {
        public override void Up()
        {
            // Existing permission rows get false; accessPermission_update later sets the flag for
            // administrators.
            AddColumn("AccessControl.AccessPermissionView", "CanPickPhaseInItems", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanPickPhaseInItems");
        }
    }
}
