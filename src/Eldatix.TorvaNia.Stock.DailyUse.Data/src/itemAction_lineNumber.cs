/*
 * Adds a nullable integer LineNumber column to both Stock.ItemAction and Stock.DailyUseItemAction,
 * and Down drops them in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class itemAction_lineNumber : DbMigration
    {
        public override void Up()
        {
            // The column is nullable, so existing rows keep NULL and no default is needed.
            AddColumn("Stock.ItemAction", "LineNumber", c => c.Int(nullable: true));
            AddColumn("Stock.DailyUseItemAction", "LineNumber", c => c.Int(nullable: true));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseItemAction", "LineNumber");
            DropColumn("Stock.ItemAction", "LineNumber");
        }
    }
}
