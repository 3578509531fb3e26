/*
 * Adds a flag to Stock.SettingsView for showing the news feed on the admin portal; Down drops it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NewsFeedOnAPAddedToSettingsView : DbMigration
    {
        public override void Up()
        {
            // A non-null column needs a default, so existing rows get false.
            AddColumn("Stock.SettingsView", "IsNewsFeedShowOnAdminPortal", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "IsNewsFeedShowOnAdminPortal");
        }
    }
}
