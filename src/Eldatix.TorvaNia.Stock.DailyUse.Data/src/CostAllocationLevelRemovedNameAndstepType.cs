/*
 * Entity Framework migration that drops the Name and StepType columns from
 * Stock.CostAllocationLevel; Down re-adds both columns, but their dropped values are not restored.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CostAllocationLevelRemovedNameAndstepType : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.CostAllocationLevel", "Name");
            DropColumn("Stock.CostAllocationLevel", "StepType");
            // Stamps every row's LastModified with the current UTC time; Down leaves these
            // timestamps as they are.
            Sql("UPDATE [Stock].[CostAllocationLevel] SET [LastModified] = GETUTCDATE()");
        }
        
        public override void Down()
        {
            AddColumn("Stock.CostAllocationLevel", "StepType", c => c.Int());
            AddColumn("Stock.CostAllocationLevel", "Name", c => c.String(nullable: false, maxLength: 100));
        }
    }
}
