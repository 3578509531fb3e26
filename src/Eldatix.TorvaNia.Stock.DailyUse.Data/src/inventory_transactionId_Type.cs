/*
 * Adds an optional TransactionId of up to 50 characters and a required integer Type to
 * Stock.Inventory, and drops both on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class inventory_transactionId_Type : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Inventory", "TransactionId", c => c.String(nullable: true, maxLength: 50));
            // Existing inventory rows get Type 0.
            AddColumn("Stock.Inventory", "Type", c => c.Int(nullable: false, defaultValue: 0));
        }
        
        public override void Down()
        {
            // Drops the columns in the reverse of the order Up added them.
            DropColumn("Stock.Inventory", "Type");
            DropColumn("Stock.Inventory", "TransactionId");
        }
    }
}
