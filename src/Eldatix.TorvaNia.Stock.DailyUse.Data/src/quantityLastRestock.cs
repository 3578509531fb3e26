/*
 * Migration that adds a LastRestock timestamp column to Stock.ItemLocationQuantity; Down removes
 * it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class quantityLastRestock : DbMigration
    {
        public override void Up()
        {
            // Precision 7 stores fractional seconds to seven digits.
            AddColumn("Stock.ItemLocationQuantity", "LastRestock", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemLocationQuantity", "LastRestock");
        }
    }
}
