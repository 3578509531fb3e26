/*
 * Adds an optional CompanyName column of up to 100 characters to Stock.SettingsView; Down drops it
 * again, discarding any stored values.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SettingsView_CompanyName : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "CompanyName", c => c.String(maxLength: 100));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "CompanyName");
        }
    }
}
