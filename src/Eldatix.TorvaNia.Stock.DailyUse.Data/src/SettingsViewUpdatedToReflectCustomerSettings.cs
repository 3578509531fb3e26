/*
 * Adds five boolean flags to Stock.SettingsView, for transfers, durable items, custom orders, item
 * notifications and service, and removes them again on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SettingsViewUpdatedToReflectCustomerSettings : DbMigration
    {
        public override void Up()
        {
            // Each flag is non-nullable with a default of false, so rows already present receive
            // false instead of needing a value supplied.
            AddColumn("Stock.SettingsView", "IsTransferAllowed", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "AreDurableItemsAllowed", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "AreCustomOrdersAllowed", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "AreItemNotificationsEnabled", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "IsServiceEnabled", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            // Removal runs in the reverse of Up's order, so the last column added is dropped
            // first.
            DropColumn("Stock.SettingsView", "IsServiceEnabled");
            DropColumn("Stock.SettingsView", "AreItemNotificationsEnabled");
            DropColumn("Stock.SettingsView", "AreCustomOrdersAllowed");
            DropColumn("Stock.SettingsView", "AreDurableItemsAllowed");
            DropColumn("Stock.SettingsView", "IsTransferAllowed");
        }
    }
}
