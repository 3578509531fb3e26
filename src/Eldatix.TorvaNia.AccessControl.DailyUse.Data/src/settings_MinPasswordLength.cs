/*
 * Entity Framework migration adding a nullable integer MinPasswordLength to
 * AccessControl.SettingsView, so existing rows start with null; Down drops it.
 */
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public partial class settings_MinPasswordLength : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.SettingsView", "MinPasswordLength", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.SettingsView", "MinPasswordLength");
        }
    }
}
