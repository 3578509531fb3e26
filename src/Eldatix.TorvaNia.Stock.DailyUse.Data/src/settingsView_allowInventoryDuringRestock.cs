/*
 * Adds a required AllowInventoryDuringRestock flag to Stock.SettingsView and drops it again on
 * rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class settingsView_allowInventoryDuringRestock : DbMigration
    {
        public override void Up()
        {
            // The default of false fills existing rows, so the column can be non-nullable.
            AddColumn("Stock.SettingsView", "AllowInventoryDuringRestock", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "AllowInventoryDuringRestock");
        }
    }
}
