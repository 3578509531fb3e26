/*
 * Schema migration that adds a ReturnedQuantity table linked to Stock.Pick, adds three columns to
 * existing tables, and empties the current return tables. Up creates the table, then adds the
 * columns with defaults or nullability so existing rows stay valid, then runs raw deletes. Down
 * undoes the schema changes in roughly reverse order but cannot bring back the deleted rows.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_ReturnedQuantity : DbMigration
    {
        public override void Up()
        {
            // Id is a string key of at most 50 characters rather than an identity, and every
            // column is non-nullable. Deleting a Pick cascades to its ReturnedQuantity rows. The
            // annotations register the two DynamicFilters definitions on the table.
            CreateTable(
                "Stock.ReturnedQuantity",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        ItemNumber = c.String(nullable: false, maxLength: 50),
                        CustomerUnitNumber = c.String(nullable: false, maxLength: 50),
                        CustomerUnitQuantity = c.Int(nullable: false),
                        IsInventoryExists = c.Boolean(nullable: false),
                        PickId = c.Int(nullable: false),
                        ReturnTypeName = c.String(nullable: false, maxLength: 50),
                        TimestampStart = c.DateTimeOffset(nullable: false, precision: 7),
                        ReturnId = c.String(nullable: false, maxLength: 50),
                        TimestampEnd = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReturnedQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ReturnedQuantity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("Stock.Pick", t => t.PickId, cascadeDelete: true)
                .Index(t => t.PickId);
            
            // The column is non-nullable with a default of false, so existing device settings rows
            // receive false.
            AddColumn("Stock.DeviceSettings", "AllowReturnForOtherDevices", c => c.Boolean(nullable: false, defaultValue: false));
            // The column is nullable with no default, so existing picks get NULL.
            AddColumn("Stock.Pick", "CreatedIn", c => c.Int());
            // Existing settings rows get 90.
            AddColumn("Stock.SettingsView", "TimePeriodForReturnConsumableItems", c => c.Int(nullable: false, defaultValue: 90));
            // Removes every row in both return tables, and Down does not restore them.
            Sql("DELETE FROM [Stock].[Return]");
            Sql("DELETE FROM [Stock].[ReturnCostAllocation]");
        }
        
        public override void Down()
        {
            // The foreign key and index are dropped before the columns and the table.
            DropForeignKey("Stock.ReturnedQuantity", "PickId", "Stock.Pick");
            DropIndex("Stock.ReturnedQuantity", new[] { "PickId" });
            DropColumn("Stock.SettingsView", "TimePeriodForReturnConsumableItems");
            DropColumn("Stock.Pick", "CreatedIn");
            DropColumn("Stock.DeviceSettings", "AllowReturnForOtherDevices");
            // removedAnnotations mirrors the two filter annotations that Up added.
            DropTable("Stock.ReturnedQuantity",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReturnedQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ReturnedQuantity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
