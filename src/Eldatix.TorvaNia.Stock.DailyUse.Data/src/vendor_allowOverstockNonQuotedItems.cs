/*
 * Migration that adds a non-null AllowOverstockOfNonQuotedItems flag to Stock.VendorSettings.
 * Existing vendor rows get false, and Down drops the column along with any values set since.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class vendor_allowOverstockNonQuotedItems : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.VendorSettings", "AllowOverstockOfNonQuotedItems", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.VendorSettings", "AllowOverstockOfNonQuotedItems");
        }
    }
}
