/*
 * Adds a nullable ServiceAccessUntil timestamp to AccessControl.SettingsView. Existing rows get
 * null, and Down drops the column together with its values.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class accessSettings_serviceAccessUntil : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.SettingsView", "ServiceAccessUntil", c => c.DateTimeOffset(nullable: true, precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.SettingsView", "ServiceAccessUntil");
        }
    }
}
