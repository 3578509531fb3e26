/*
 * Migration that adds a nullable TotalPrice column to Stock.ItemActionQuantity as decimal(18,2).
 * Values keep two fractional digits and at most 16 integer digits, and existing rows stay NULL.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class TotalPriceAddedToItemActionQuantity : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ItemActionQuantity", "TotalPrice", c => c.Decimal(precision: 18, scale: 2));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionQuantity", "TotalPrice");
        }
    }
}
