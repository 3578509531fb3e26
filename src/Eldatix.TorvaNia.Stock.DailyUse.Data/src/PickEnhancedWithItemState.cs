/*
 * Adds a nullable integer ItemState column to the Stock.Pick table on upgrade and drops it again
 * on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class PickEnhancedWithItemState : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Pick", "ItemState", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("Stock.Pick", "ItemState");
        }
    }
}
