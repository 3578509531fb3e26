/*
 * Adds a non-null CanUseFingerprintReader flag to AccessControl.SettingsView, which
 * SettingsViewMap maps; Down removes it.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class SettingView_CanUseFingerprintReader : DbMigration
    {
        public override void Up()
        {
            // The default of true fills every existing row, so existing settings start with the
            // flag set.
            AddColumn("AccessControl.SettingsView", "CanUseFingerprintReader", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.SettingsView", "CanUseFingerprintReader");
        }
    }
}
