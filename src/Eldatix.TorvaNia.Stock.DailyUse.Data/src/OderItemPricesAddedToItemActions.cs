/*
 * Entity Framework migration adding a nullable TotalPrice decimal to Stock.ItemAction; Down drops
 * it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class OderItemPricesAddedToItemActions : DbMigration
    {
        public override void Up()
        {
            // Precision 18 with scale 2 allows 16 digits before the point and two after it, e.g.
            // 1234.56.
            AddColumn("Stock.ItemAction", "TotalPrice", c => c.Decimal(precision: 18, scale: 2));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemAction", "TotalPrice");
        }
    }
}
