/*
 * Schema migration that adds an optional lot number to inventory item assignments and drops it on
 * rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class inventoryItemAssignment_LotNumber : DbMigration
    {
        public override void Up()
        {
            // Uses the same 50-character limit as the other LotNumber columns; existing rows get
            // null.
            AddColumn("Stock.InventoryItemAssignment", "LotNumber", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.InventoryItemAssignment", "LotNumber");
        }
    }
}
