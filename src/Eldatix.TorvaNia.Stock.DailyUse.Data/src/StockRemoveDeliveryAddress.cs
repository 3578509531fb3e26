/*
 * Drops the delivery address column from Stock.Stock; Down re-adds it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StockRemoveDeliveryAddress : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.Stock", "DeliveryAddress");
        }
        
        public override void Down()
        {
            // Restored as nullable non-Unicode text of up to 4000 characters, but the data removed
            // by Up does not come back.
            AddColumn("Stock.Stock", "DeliveryAddress", c => c.String(maxLength: 4000, unicode: false));
        }
    }
}
