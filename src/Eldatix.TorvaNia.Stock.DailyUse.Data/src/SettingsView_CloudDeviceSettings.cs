/*
 * Migration that adds three non-null cloud-device columns to Stock.SettingsView. Their defaults
 * fill existing rows: newsfeed off, auto-logout on, and an inactivity logout time of 120000.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SettingsView_CloudDeviceSettings : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "CloudDeviceShowNewsfeed", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "CloudDeviceAutoLogout", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("Stock.SettingsView", "CloudDeviceInactivityLogoutTime", c => c.Int(nullable: false, defaultValue: 120000));
        }
        
        public override void Down()
        {
            // Down drops the columns in the reverse of the order Up added them, so a rollback
            // undoes each step in turn.
            DropColumn("Stock.SettingsView", "CloudDeviceInactivityLogoutTime");
            DropColumn("Stock.SettingsView", "CloudDeviceAutoLogout");
            DropColumn("Stock.SettingsView", "CloudDeviceShowNewsfeed");
        }
    }
}
