/*
 * Entity Framework migration that moves StandardCost from Stock.SerializedItemInstance and
 * Stock.DailyUseSerializedItemInstance onto Stock.Item as a required decimal(18,2). No values are
 * copied in either direction, so each direction discards the existing costs.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StandardCostChanges : DbMigration
    {
        public override void Up()
        {
            // Precision 18 with scale 2 allows up to 16 digits before the point, e.g. 1234.56.
            AddColumn("Stock.Item", "StandardCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            DropColumn("Stock.SerializedItemInstance", "StandardCost");
            DropColumn("Stock.DailyUseSerializedItemInstance", "StandardCost");
        }
        
        public override void Down()
        {
            AddColumn("Stock.DailyUseSerializedItemInstance", "StandardCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AddColumn("Stock.SerializedItemInstance", "StandardCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            DropColumn("Stock.Item", "StandardCost");
        }
    }
}
