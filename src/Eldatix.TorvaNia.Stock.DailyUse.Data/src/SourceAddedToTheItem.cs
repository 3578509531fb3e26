/*
 * Adds a required integer Source column to Stock.Item with no default set in this migration; Down
 * drops it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class SourceAddedToTheItem : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "Source", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.Item", "Source");
        }
    }
}
