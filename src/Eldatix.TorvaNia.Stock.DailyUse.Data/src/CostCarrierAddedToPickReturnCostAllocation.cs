/*
 * Adds a 400-character CostCarrier column to pick and return cost allocations and caps the
 * definition table's existing column at the same length; Down reverses each step.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CostCarrierAddedToPickReturnCostAllocation : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.PickCostAllocation", "CostCarrier", c => c.String(maxLength: 400));
            AddColumn("Stock.ReturnCostAllocation", "CostCarrier", c => c.String(maxLength: 400));
            // Narrows the existing column so all three tables share one limit.
            AlterColumn("Stock.CostAllocationDefinition", "CostCarrier", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.CostAllocationDefinition", "CostCarrier", c => c.String());
            DropColumn("Stock.ReturnCostAllocation", "CostCarrier");
            DropColumn("Stock.PickCostAllocation", "CostCarrier");
        }
    }
}
