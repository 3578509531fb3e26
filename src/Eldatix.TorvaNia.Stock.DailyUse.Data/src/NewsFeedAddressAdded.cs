/*
 * Adds a nullable news feed address column, up to 400 characters, to Stock.SettingsView; Down
 * drops it, losing stored values.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NewsFeedAddressAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "NewsFeedAddress", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "NewsFeedAddress");
        }
    }
}
