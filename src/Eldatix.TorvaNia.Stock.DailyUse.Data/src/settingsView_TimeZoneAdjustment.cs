/*
 * Adds a nullable time zone text column and a required daylight-adjustment flag to the settings
 * view table; Down drops both in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class settingsView_TimeZoneAdjustment : DbMigration
    {
        public override void Up()
        {
            // Rows that existed before this migration get NULL for TimeZoneInfo.
            AddColumn("Stock.SettingsView", "TimeZoneInfo", c => c.String(nullable: true, maxLength: 100));
            AddColumn("Stock.SettingsView", "TimeZoneDaylightAdjust", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "TimeZoneDaylightAdjust");
            DropColumn("Stock.SettingsView", "TimeZoneInfo");
        }
    }
}
