/*
 * Entity Framework migration that creates the Stock.CostAllocationLevelType table and links each
 * Stock.CostAllocationLevel row to it through required LevelTypeId and LevelTypeInternalId
 * columns. Up seeds one type row, points every existing level at it, and only then adds the index
 * and foreign key. Down drops these objects in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class CostAllocationLevelTypeAdded : DbMigration
    {
        public override void Up()
        {
            // InternalId is not declared as an identity column, so every insert must supply its
            // own key, as the seed insert below does; the annotations record dynamic filters on
            // CustomerId and IsDeleted.
            CreateTable(
                "Stock.CostAllocationLevelType",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        IsFixed = c.Boolean(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevelType_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevelType_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);
            
            // Both columns are non-nullable; the update below overwrites them on every existing
            // level.
            AddColumn("Stock.CostAllocationLevel", "LevelTypeId", c => c.String(nullable: false, maxLength: 50));
            AddColumn("Stock.CostAllocationLevel", "LevelTypeInternalId", c => c.Int(nullable: false));
            // Seeds type 1000000 for customer 1, with version 1 and 'system' as creator and
            // modifier; its Id string is the same value written to LevelTypeId next.
            Sql("insert into [Stock].[CostAllocationLevelType] (InternalId, [Name], IsFixed, Id, CustomerId, IsDeleted, [Version], CreatedBy, CreatedOn, ModifiedBy, LastModified) values (1000000, 'Dummy', 0, 'Stock.CostAllocationLevelType1000000', 1, 0, 1, 'system', GETUTCDATE(), 'system', GETUTCDATE())");
            // With no WHERE clause, every level of every customer gets type 1000000, so each row
            // has a matching InternalId before the foreign key is created.
            Sql("update [Stock].[CostAllocationLevel] set LevelTypeId = 'Stock.CostAllocationLevelType1000000', LevelTypeInternalId = 1000000");
            CreateIndex("Stock.CostAllocationLevel", "LevelTypeInternalId");
            // Added only after the update, so every existing LevelTypeInternalId already refers to
            // the seeded type.
            AddForeignKey("Stock.CostAllocationLevel", "LevelTypeInternalId", "Stock.CostAllocationLevelType", "InternalId");
        }
        
        public override void Down()
        {
            // The key and the index are removed first because SQL Server will not drop a column
            // that they still depend on.
            DropForeignKey("Stock.CostAllocationLevel", "LevelTypeInternalId", "Stock.CostAllocationLevelType");
            DropIndex("Stock.CostAllocationLevel", new[] { "LevelTypeInternalId" });
            DropColumn("Stock.CostAllocationLevel", "LevelTypeInternalId");
            DropColumn("Stock.CostAllocationLevel", "LevelTypeId");
            // Passing the same annotations as removedAnnotations drops the dynamic filter
            // definitions that Up recorded.
            DropTable("Stock.CostAllocationLevelType",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationLevelType_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationLevelType_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
