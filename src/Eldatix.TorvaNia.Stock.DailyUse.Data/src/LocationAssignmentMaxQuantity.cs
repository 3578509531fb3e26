/*
 * Makes MaxQuantity a required short with no default on both the stock and daily-use item location
 * assignment tables; Down puts a default of 0 back.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class LocationAssignmentMaxQuantity : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ItemLocationAssignment", "MaxQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemLocationAssignment", "MaxQuantity", c => c.Short(nullable: false));
        }
        
        public override void Down()
        {
            // Down alters the two tables in the reverse order of Up.
            AlterColumn("Stock.DailyUseItemLocationAssignment", "MaxQuantity", c => c.Short(nullable: false, defaultValue: (short)0));
            AlterColumn("Stock.ItemLocationAssignment", "MaxQuantity", c => c.Short(nullable: false, defaultValue: (short)0));
        }
    }
}
