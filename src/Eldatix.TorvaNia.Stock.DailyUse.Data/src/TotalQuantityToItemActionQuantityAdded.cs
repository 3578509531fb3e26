/*
 * Adds a required short TotalQuantity column to Stock.ItemActionQuantity with no default set in
 * this migration; Down removes it again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class TotalQuantityToItemActionQuantityAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ItemActionQuantity", "TotalQuantity", c => c.Short(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionQuantity", "TotalQuantity");
        }
    }
}
