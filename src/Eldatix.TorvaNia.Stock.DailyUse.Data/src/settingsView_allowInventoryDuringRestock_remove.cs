/*
 * Drops the AllowInventoryDuringRestock column from Stock.SettingsView, and re-creates it on
 * rollback with the same definition it was first added with.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class settingsView_allowInventoryDuringRestock_remove : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.SettingsView", "AllowInventoryDuringRestock");
        }
        
        public override void Down()
        {
            // The re-created column holds false on every row, because the values that were dropped
            // are not kept.
            AddColumn("Stock.SettingsView", "AllowInventoryDuringRestock", c => c.Boolean(nullable: false, defaultValue: false));
        }
    }
}
