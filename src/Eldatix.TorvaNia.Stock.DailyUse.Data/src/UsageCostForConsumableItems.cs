/*
 * Sets UsageCostStructure to 3 and UsageCost to 100 for every item whose Type is 1; Down is empty,
 * so a rollback keeps those values.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class UsageCostForConsumableItems : DbMigration
    {
        public override void Up()
        {
            this.Sql("UPDATE [Stock].[Item] SET [UsageCostStructure] = 3, [UsageCost] = 100 WHERE [Type] = 1;");
        }
        
        public override void Down()
        {
        }
    }
}
