/*
 * Adds gross price decimals to the stock item and three item action tables, plus a ShowPriceAs
 * setting on DeviceSettings; Down drops all five in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class GrossPrice : DbMigration
    {
        public override void Up()
        {
            // Scale 18 of precision 36 leaves 18 digits before the point; without nullable: false,
            // existing rows hold NULL.
            AddColumn("Stock.Item", "VendorGrossPricePerPiece", c => c.Decimal(precision: 36, scale: 18));
            // Default 0 fills existing rows so this non-null column can be added to a populated
            // table.
            AddColumn("Stock.DeviceSettings", "ShowPriceAs", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("Stock.ItemAction", "PurchaseTotalGrossPrice", c => c.Decimal(precision: 36, scale: 18));
            AddColumn("Stock.DailyUseItemAction", "PurchaseTotalGrossPrice", c => c.Decimal(precision: 36, scale: 18));
            AddColumn("Stock.ItemActionQuantity", "PurchaseTotalGrossPrice", c => c.Decimal(precision: 36, scale: 18));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionQuantity", "PurchaseTotalGrossPrice");
            DropColumn("Stock.DailyUseItemAction", "PurchaseTotalGrossPrice");
            DropColumn("Stock.ItemAction", "PurchaseTotalGrossPrice");
            DropColumn("Stock.DeviceSettings", "ShowPriceAs");
            DropColumn("Stock.Item", "VendorGrossPricePerPiece");
        }
    }
}
