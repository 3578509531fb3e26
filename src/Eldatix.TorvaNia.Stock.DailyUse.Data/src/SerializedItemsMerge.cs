/*
 * Moves DailyUseSerializedItemInstance from dbo to the Stock schema, adds SerialNumber columns to
 * two tables and makes StockLocationId optional. Down undoes each step in the reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SerializedItemsMerge : DbMigration
    {
        public override void Up()
        {
            MoveTable(name: "dbo.DailyUseSerializedItemInstance", newSchema: "Stock");
            AddColumn("Stock.ItemAction", "SerialNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.InventoryItemAssignment", "SerialNumber", c => c.String(maxLength: 4000));
            // Runs after the move, so the table is addressed by its new Stock schema name.
            AlterColumn("Stock.DailyUseSerializedItemInstance", "StockLocationId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            // Runs before the table is moved back, while it is still named
            // Stock.DailyUseSerializedItemInstance.
            AlterColumn("Stock.DailyUseSerializedItemInstance", "StockLocationId", c => c.String(nullable: false, maxLength: 50));
            DropColumn("Stock.InventoryItemAssignment", "SerialNumber");
            DropColumn("Stock.ItemAction", "SerialNumber");
            MoveTable(name: "Stock.DailyUseSerializedItemInstance", newSchema: "dbo");
        }
    }
}
