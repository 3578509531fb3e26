/*
 * Adds a required AllowCustomValue flag to Stock.CostAllocationDefinition and drops it on
 * rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class caDefinition_allowCustomValue : DbMigration
    {
        public override void Up()
        {
            // Existing definitions get false, so none of them allow a custom value until it is
            // changed.
            AddColumn("Stock.CostAllocationDefinition", "AllowCustomValue", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.CostAllocationDefinition", "AllowCustomValue");
        }
    }
}
