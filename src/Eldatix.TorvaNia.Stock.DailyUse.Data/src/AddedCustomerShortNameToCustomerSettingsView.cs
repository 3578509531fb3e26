/*
 * Adds a required CustomerShortName column of up to 50 characters to Stock.CustomerSettingsView,
 * and Down drops it again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddedCustomerShortNameToCustomerSettingsView : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.CustomerSettingsView", "CustomerShortName", c => c.String(nullable: false, maxLength: 50));
        }
        
        public override void Down()
        {
            // Dropping the column discards any short names stored in it.
            DropColumn("Stock.CustomerSettingsView", "CustomerShortName");
        }
    }
}
