/*
 * Adds cost allocation sets to the Stock schema as an Entity Framework 6 migration. Up creates a
 * set table and an access-list table that hangs off it, then links existing device, stock and cost
 * allocation level rows to a set through new nullable key columns. Down undoes this in reverse
 * dependency order so that no constraint still points at a table or column being removed. Both
 * tables carry the same dynamic filter annotations on create and on drop, so the model metadata
 * stays in step whichever way the migration runs.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public sealed partial class CostAllocationSets_ModelChanges : DbMigration
    {
        /// <summary>
        /// The order of steps matters: the set table must exist before any foreign key or index
        /// refers to its InternalId.
        /// </summary>
        public override void Up()
        {
            // InternalId is an int primary key with no identity option given here, so the code
            // that inserts rows supplies its values.
            CreateTable(
                "Stock.CostAllocationSet",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        ExternalId = c.String(nullable: false, maxLength: 50),
                        Name = c.String(nullable: false, maxLength: 50),
                        IsDeleted = c.Int(nullable: false),
                        IsDeletedFlag = c.Boolean(nullable: false),
                        DeletedAt = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        PackedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationSet_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationSet_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            // Each access entry belongs to one set through SetInternalId; with cascadeDelete true,
            // deleting a set row also deletes its access entries.
            CreateTable(
                "Stock.CostAllocationSetAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        SetInternalId = c.Int(nullable: false),
                        Principal = c.String(nullable: false, maxLength: 100),
                        AccessRight = c.Int(nullable: false),
                        GrantedByCompany = c.Int(nullable: false),
                        GrantedBy = c.String(nullable: false, maxLength: 150),
                        IsDeleted = c.Int(nullable: false),
                        IsDeletedFlag = c.Boolean(nullable: false),
                        DeletedAt = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        PackedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationSetAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationSetAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CostAllocationSet", t => t.SetInternalId, cascadeDelete: true)
                .Index(t => t.SetInternalId);
            
            // The new key and id columns are nullable, so rows that already exist start with NULL
            // and are not tied to any set.
            AddColumn("Stock.Device", "CostAllocationSetInternalId", c => c.Int());
            AddColumn("Stock.Device", "CostAllocationSetId", c => c.String(maxLength: 50));
            AddColumn("Stock.Device", "OverrideStockCostAllocationSet", c => c.Boolean(nullable: false));
            AddColumn("Stock.Stock", "CostAllocationSetInternalId", c => c.Int());
            AddColumn("Stock.Stock", "CostAllocationSetId", c => c.String(maxLength: 50));
            // SetId here has no maxLength, unlike the set id columns added to Device, Stock and
            // CostAllocationStructure, which are capped at 50.
            AddColumn("Stock.CostAllocationLevel", "SetInternalId", c => c.Int());
            AddColumn("Stock.CostAllocationLevel", "SetId", c => c.String());
            AddColumn("Stock.CostAllocationStructure", "SetId", c => c.String(maxLength: 50));
            // Only the int key columns get indexes and foreign keys below; the string SetId and
            // CostAllocationSetId columns are left without constraints.
            CreateIndex("Stock.Device", "CostAllocationSetInternalId");
            CreateIndex("Stock.CostAllocationLevel", "SetInternalId");
            CreateIndex("Stock.Stock", "CostAllocationSetInternalId");
            // AddForeignKey is called without cascadeDelete, which defaults to false, so a set
            // still referenced by a level, stock or device row cannot be deleted until those
            // references are cleared.
            AddForeignKey("Stock.CostAllocationLevel", "SetInternalId", "Stock.CostAllocationSet", "InternalId");
            AddForeignKey("Stock.Stock", "CostAllocationSetInternalId", "Stock.CostAllocationSet", "InternalId");
            AddForeignKey("Stock.Device", "CostAllocationSetInternalId", "Stock.CostAllocationSet", "InternalId");

            // The final true argument marks the index as unique, so within one CustomerId each
            // ExternalId (and, on the next line, each Name) can appear only once.
            this.CreateEntityUniqueIndex("IX_CASet_CustomerId_ExternalId", "Stock", "CostAllocationSet", new[] { "CustomerId", "ExternalId" }, true);
            this.CreateEntityUniqueIndex("IX_CASet_CustomerId_Name", "Stock", "CostAllocationSet", new[] { "CustomerId", "Name" }, true);
        }

        /// <summary>
        /// Runs the steps of Up in reverse order: constraints first, then indexes, then columns,
        /// then tables.
        /// </summary>
        public override void Down()
        {
            // Every foreign key to CostAllocationSet is dropped first, because the table cannot be
            // dropped while any constraint still refers to it.
            DropForeignKey("Stock.Device", "CostAllocationSetInternalId", "Stock.CostAllocationSet");
            DropForeignKey("Stock.Stock", "CostAllocationSetInternalId", "Stock.CostAllocationSet");
            DropForeignKey("Stock.CostAllocationLevel", "SetInternalId", "Stock.CostAllocationSet");
            DropForeignKey("Stock.CostAllocationSetAcl", "SetInternalId", "Stock.CostAllocationSet");
            // These indexes are on the foreign key columns, so they are dropped only after the
            // keys that use them.
            DropIndex("Stock.Stock", new[] { "CostAllocationSetInternalId" });
            DropIndex("Stock.CostAllocationLevel", new[] { "SetInternalId" });
            DropIndex("Stock.CostAllocationSetAcl", new[] { "SetInternalId" });
            DropIndex("Stock.Device", new[] { "CostAllocationSetInternalId" });
            // Columns can be dropped only once their indexes and foreign keys are gone.
            DropColumn("Stock.CostAllocationStructure", "SetId");
            DropColumn("Stock.CostAllocationLevel", "SetId");
            DropColumn("Stock.CostAllocationLevel", "SetInternalId");
            DropColumn("Stock.Stock", "CostAllocationSetId");
            DropColumn("Stock.Stock", "CostAllocationSetInternalId");
            DropColumn("Stock.Device", "OverrideStockCostAllocationSet");
            DropColumn("Stock.Device", "CostAllocationSetId");
            DropColumn("Stock.Device", "CostAllocationSetInternalId");
            // The access table is dropped before the set table because its SetInternalId still
            // refers to the set table.
            DropTable("Stock.CostAllocationSetAcl",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationSetAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationSetAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // The removedAnnotations match the annotations passed to CreateTable in Up, so the
            // filter metadata is removed together with the table.
            DropTable("Stock.CostAllocationSet",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationSet_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationSet_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
