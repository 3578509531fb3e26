/*
 * Makes Return.StockLocationId nullable while keeping its 50-character limit; Down makes it
 * required again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class ReturnStockLocationIdIsNowOptional : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.Return", "StockLocationId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            // Down fails if any Return row has a NULL StockLocationId by then.
            AlterColumn("Stock.Return", "StockLocationId", c => c.String(nullable: false, maxLength: 50));
        }
    }
}
