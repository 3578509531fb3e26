/*
 * Renames the stock cost allocation table and its access-control companion table from the "Unit"
 * naming to the "Instance" naming, then re-keys each table's dynamic filter annotations so their
 * names follow the new entity name. Up and Down mirror each other: Up renames first and then swaps
 * annotations, while Down swaps annotations back first and renames last. Both steps address each
 * table by its "Instance" name, so the rename and annotation steps stay in this order. The partial
 * class's other half supplies the migration id and stored target model that Entity Framework uses
 * to place this step in the migration history.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class CostAllocationInstanceRedesign : DbMigration
    {
        /// <summary>
        /// Applies the redesign; the annotation calls below refer to the tables by their new names,
        /// so both renames must run before them or those names would not yet exist.
        /// </summary>
        public override void Up()
        {
            // RenameTable takes the new name without a schema, so the table stays in the Stock
            // schema and becomes Stock.CostAllocationInstance, the name used by the next call.
            RenameTable(name: "Stock.CostAllocationUnit", newName: "CostAllocationInstance");
            // Renamed the same way, yielding Stock.CostAllocationInstanceAcl for the second
            // annotation call.
            RenameTable(name: "Stock.CostAllocationUnitAcl", newName: "CostAllocationInstanceAcl");
            
            // Changes only annotations; the column list describes the table's shape for the
            // migration and alters no column. An AnnotationValues with a null oldValue adds the
            // annotation and one with a null newValue removes it. Here the CustomerId and
            // IsDeleted filter annotations named after CostAllocationInstance are added and the
            // two named after CostAllocationUnit are removed, so each filter is carried over under
            // the new name.
            AlterTableAnnotations(
                "Stock.CostAllocationInstance",
                c => new
                    {
                        InventoryOrgId = c.Int(nullable: false),
                        DailyUseCostAccountId = c.Int(),
                        StoreCode = c.String(maxLength: 50),
                        AllocationPercentage = c.Int(nullable: false),
                        ImmediateGoodsDeliveryArea = c.String(nullable: false, maxLength: 50),
                        CostAllocationLiberationMonth = c.String(nullable: false, maxLength: 50),
                        ConditionUnitLimitedPrice = c.Int(nullable: false),
                        Deactivated = c.Boolean(nullable: false),
                        WarehouseId = c.Int(nullable: false),
                        CostAllocationInstanceGuid = c.String(nullable: false, maxLength: 50),
                        CreatedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserGuid = c.String(nullable: false, maxLength: 50),
                        LastModifiedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_CostAllocationInstance_CustomerId", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationInstance_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationUnit_CustomerId", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationUnit_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            // Same swap for the access-control table, whose column list is its own and differs
            // from the main table (for example StoreCode is required here with length 100, and
            // ImmediateGoodsDeliveryArea allows 150). The two CostAllocationInstanceAcl filter
            // annotations are added and the two CostAllocationUnitAcl ones are removed.
            AlterTableAnnotations(
                "Stock.CostAllocationInstanceAcl",
                c => new
                    {
                        CustomerId = c.Int(nullable: false),
                        ViewCode = c.String(nullable: false, maxLength: 50),
                        InventoryOrgId = c.Int(nullable: false),
                        StoreCode = c.String(nullable: false, maxLength: 100),
                        DailyUseCostAccountId = c.Int(nullable: false),
                        AllocationPercentage = c.Int(nullable: false),
                        ImmediateGoodsDeliveryArea = c.String(nullable: false, maxLength: 150),
                        OfflineAllocationFactor = c.Int(nullable: false),
                        Deactivated = c.Boolean(nullable: false),
                        WarehouseId = c.Int(nullable: false),
                        CostAllocationInstanceGuid = c.String(nullable: false, maxLength: 50),
                        CreatedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserGuid = c.String(nullable: false, maxLength: 50),
                        LastModifiedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_CostAllocationInstanceAcl_CustomerId", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationInstanceAcl_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationUnitAcl_CustomerId", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationUnitAcl_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
        }
        
        /// <summary>
        /// Reverses Up in the opposite order: both tables still carry their "Instance" names, so
        /// the annotation swaps must run before the renames at the end.
        /// </summary>
        public override void Down()
        {
            // Mirrors the Acl step of Up with oldValue and newValue exchanged, so the
            // Instance-named filter annotations are removed and the Unit-named ones restored; the
            // column list matches the one used in Up.
            AlterTableAnnotations(
                "Stock.CostAllocationInstanceAcl",
                c => new
                    {
                        CustomerId = c.Int(nullable: false),
                        ViewCode = c.String(nullable: false, maxLength: 50),
                        InventoryOrgId = c.Int(nullable: false),
                        StoreCode = c.String(nullable: false, maxLength: 100),
                        DailyUseCostAccountId = c.Int(nullable: false),
                        AllocationPercentage = c.Int(nullable: false),
                        ImmediateGoodsDeliveryArea = c.String(nullable: false, maxLength: 150),
                        OfflineAllocationFactor = c.Int(nullable: false),
                        Deactivated = c.Boolean(nullable: false),
                        WarehouseId = c.Int(nullable: false),
                        CostAllocationInstanceGuid = c.String(nullable: false, maxLength: 50),
                        CreatedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserGuid = c.String(nullable: false, maxLength: 50),
                        LastModifiedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_CostAllocationInstanceAcl_CustomerId", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationInstanceAcl_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationUnitAcl_CustomerId", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationUnitAcl_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
            // Mirror of the main table's annotation swap, restoring the CostAllocationUnit filter
            // annotations and dropping the CostAllocationInstance ones while the table is still
            // addressed by its current name.
            AlterTableAnnotations(
                "Stock.CostAllocationInstance",
                c => new
                    {
                        InventoryOrgId = c.Int(nullable: false),
                        DailyUseCostAccountId = c.Int(),
                        StoreCode = c.String(maxLength: 50),
                        AllocationPercentage = c.Int(nullable: false),
                        ImmediateGoodsDeliveryArea = c.String(nullable: false, maxLength: 50),
                        CostAllocationLiberationMonth = c.String(nullable: false, maxLength: 50),
                        ConditionUnitLimitedPrice = c.Int(nullable: false),
                        Deactivated = c.Boolean(nullable: false),
                        WarehouseId = c.Int(nullable: false),
                        CostAllocationInstanceGuid = c.String(nullable: false, maxLength: 50),
                        CreatedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserGuid = c.String(nullable: false, maxLength: 50),
                        LastModifiedAtUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_CostAllocationInstance_CustomerId", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationInstance_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_CostAllocationUnit_CustomerId", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_CostAllocationUnit_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
            // Renames run last, after both annotation changes that address the tables by their
            // "Instance" names. The Acl table is renamed first here, the reverse of Up.
            RenameTable(name: "Stock.CostAllocationInstanceAcl", newName: "CostAllocationUnitAcl");
            // Returns the main table to Stock.CostAllocationUnit, leaving both tables with their
            // original names and filter annotations.
            RenameTable(name: "Stock.CostAllocationInstance", newName: "CostAllocationUnit");
        }
    }
}
