/*
 * Drops the custom-field text columns from the cost allocation level and definition tables; Down
 * adds them back as nullable 4000-character strings.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class CA_removeCustomFields : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.CostAllocationLevel", "CustomFieldsInternal");
            DropColumn("Stock.CostAllocationDefinition", "CustomFieldsValuesInternal");
        }
        
        public override void Down()
        {
            // The re-added columns start out empty, because the dropped values are gone.
            AddColumn("Stock.CostAllocationDefinition", "CustomFieldsValuesInternal", c => c.String(maxLength: 4000));
            AddColumn("Stock.CostAllocationLevel", "CustomFieldsInternal", c => c.String(maxLength: 4000));
        }
    }
}
