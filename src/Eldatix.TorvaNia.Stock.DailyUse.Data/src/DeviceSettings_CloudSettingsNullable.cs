/*
 * Migration that lets two device-setting flags hold NULL, clears the per-device settings of
 * devices marked as cloud devices, and copies the admin-portal newsfeed flag into the cloud-device
 * newsfeed setting.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeviceSettings_CloudSettingsNullable : DbMigration
    {
        public override void Up()
        {
            // Both columns must become nullable before the UPDATE below, because it writes NULL
            // into them.
            AlterColumn("Stock.DeviceSettings", "ShouldAutoLogout", c => c.Boolean(nullable: true));
            AlterColumn("Stock.DeviceSettings", "IsNewsFeedShown", c => c.Boolean(nullable: true));
            Sql(@"UPDATE ds SET [Language] = NULL, [TimeForLogout] = NULL, [ShouldAutoLogout] = NULL, [IsNewsFeedShown] = NULL
	                FROM [Stock].[DeviceSettings] ds JOIN [Stock].[Device] d ON d.[InternalId] = ds.[DeviceInternalId]
	                WHERE d.[IsCloud] = 1 AND (ds.[Language] IS NOT NULL OR ds.[TimeForLogout] IS NOT NULL OR ds.[ShouldAutoLogout] IS NOT NULL)");
            // Runs on every SettingsView row. CloudDeviceShowNewsfeed must already exist, so
            // SettingsView_CloudDeviceSettings (the earlier Id) has to run first.
            Sql("UPDATE [Stock].[SettingsView] SET [CloudDeviceShowNewsfeed] = [IsNewsFeedShowOnAdminPortal]");
        }
        
        public override void Down()
        {
            AlterColumn("Stock.DeviceSettings", "IsNewsFeedShown", c => c.Boolean(nullable: false));
            AlterColumn("Stock.DeviceSettings", "ShouldAutoLogout", c => c.Boolean(nullable: false));
        }
    }
}
