/*
 * Creates the tables for pick lists and for the four tables that link a pick list to cost
 * allocation entries, items, user groups and users, and removes them again. Up builds
 * Stock.PickList first and then each relation table, because every relation table has a foreign
 * key to it. Down works in reverse: it drops foreign keys, then indexes, then tables, with
 * Stock.PickList last. All five tables share the same non-nullable creation and deletion columns
 * and carry two named dynamic filter annotations each. The IMigrationMetadata half of this partial
 * class supplies the migration Id and reads the target model from a resource.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class pickList_withRelations : DbMigration
    {
        /// <summary>
        /// Runs when the migration is applied. Stock.PickList must be created before any table
        /// whose foreign key refers to it. Stock.CostAllocationDefinition,
        /// Stock.CostAllocationLevel and Stock.Item must already exist in the database, or the
        /// foreign keys added below cannot be created.
        /// </summary>
        public override void Up()
        {
            // Every column is non-nullable, so an insert must supply DeletedBy,
            // DeletedByInternalId and DeletedOn even for a pick list that is not deleted.
            // InternalId is an identity column, so the database assigns it. Name takes up to 100
            // characters and the other strings up to 50. The date columns keep seven
            // fractional-second digits. The two annotation entries must reappear with the same
            // keys and values in the removedAnnotations of Down.
            CreateTable(
                "Stock.PickList",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 100),
                        CreatedByInternalId = c.Int(nullable: false),
                        IsEmergencyOrder = c.Boolean(nullable: false),
                        IsPublic = c.Boolean(nullable: false),
                        OrderedBy = c.String(nullable: false, maxLength: 50),
                        StatusInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeletedByInternalId = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        DeletedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickList_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);

            // Links a pick list to a cost allocation definition, level and level value, with the
            // chosen Name and Value also stored as text. The level and pick list keys cascade, so
            // deleting either one deletes these linking rows. The definition key has no
            // cascadeDelete, so a definition still referenced here cannot be deleted until these
            // rows are gone. CALevelValueInternalId gets neither a foreign key nor an index.
            CreateTable(
                "Stock.PickListCARelation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        CADefinitionInternalId = c.Int(nullable: false),
                        CALevelInternalId = c.Int(nullable: false),
                        CALevelValueInternalId = c.Int(nullable: false),
                        PickListInternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        Value = c.String(nullable: false, maxLength: 50),
                        CreatedByInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeletedByInternalId = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        DeletedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListCARelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListCARelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CostAllocationDefinition", t => t.CADefinitionInternalId)
                .ForeignKey("Stock.CostAllocationLevel", t => t.CALevelInternalId, cascadeDelete: true)
                .ForeignKey("Stock.PickList", t => t.PickListInternalId, cascadeDelete: true)
                .Index(t => t.CALevelInternalId)
                .Index(t => t.CADefinitionInternalId)
                .Index(t => t.PickListInternalId);
            
            // Holds one row per item on a pick list, with its Quantity and a Comment of up to 50
            // characters. Both foreign keys cascade. For example, deleting pick list 7 removes
            // each of its item rows, and deleting an item removes it from every pick list that
            // held it. Quantity is a plain int with no range limit set here.
            CreateTable(
                "Stock.PickListItemRelation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        ItemInternalId = c.Int(nullable: false),
                        PickListInternalId = c.Int(nullable: false),
                        Quantity = c.Int(nullable: false),
                        Comment = c.String(nullable: false, maxLength: 50),
                        CreatedByInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeletedByInternalId = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        DeletedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListItemRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListItemRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.Item", t => t.ItemInternalId, cascadeDelete: true)
                .ForeignKey("Stock.PickList", t => t.PickListInternalId, cascadeDelete: true)
                .Index(t => t.ItemInternalId)
                .Index(t => t.PickListInternalId);
            
            // The user group name and client id are stored as copies next to UserGroupInternalId,
            // which has no foreign key. Only PickListInternalId is constrained and indexed. Unlike
            // the pick list, item and cost allocation tables, this table has no
            // CreatedByInternalId column.
            CreateTable(
                "Stock.PickListUserGroupRelation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        UserGroupInternalId = c.Int(nullable: false),
                        UserGroupName = c.String(nullable: false, maxLength: 50),
                        UserGroupClientId = c.String(nullable: false, maxLength: 50),
                        PickListInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeletedByInternalId = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        DeletedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListUserGroupRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListUserGroupRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.PickList", t => t.PickListInternalId, cascadeDelete: true)
                .Index(t => t.PickListInternalId);
            
            // Has the same shape as the user group relation. UserInternalId and UserUsername are
            // stored without a foreign key, and only the pick list key cascades and is indexed.
            CreateTable(
                "Stock.PickListUserRelation",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        UserInternalId = c.Int(nullable: false),
                        UserUsername = c.String(nullable: false, maxLength: 50),
                        PickListInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeletedByInternalId = c.Int(nullable: false),
                        DeletedBy = c.String(nullable: false, maxLength: 50),
                        DeletedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListUserRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListUserRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.PickList", t => t.PickListInternalId, cascadeDelete: true)
                .Index(t => t.PickListInternalId);
        }
        
        /// <summary>
        /// Runs when the migration is rolled back, and removes what Up created in the reverse order
        /// of dependency.
        /// </summary>
        public override void Down()
        {
            // Each DropForeignKey names the dependent table, its column and the principal table.
            // The constraint name is derived from these three values, so they must match the
            // ForeignKey calls in Up exactly. Up created seven foreign keys, and all seven are
            // dropped here.
            DropForeignKey("Stock.PickListUserRelation", "PickListInternalId", "Stock.PickList");
            DropForeignKey("Stock.PickListUserGroupRelation", "PickListInternalId", "Stock.PickList");
            DropForeignKey("Stock.PickListItemRelation", "PickListInternalId", "Stock.PickList");
            DropForeignKey("Stock.PickListItemRelation", "ItemInternalId", "Stock.Item");
            DropForeignKey("Stock.PickListCARelation", "PickListInternalId", "Stock.PickList");
            DropForeignKey("Stock.PickListCARelation", "CALevelInternalId", "Stock.CostAllocationLevel");
            DropForeignKey("Stock.PickListCARelation", "CADefinitionInternalId", "Stock.CostAllocationDefinition");
            // Index names are derived from their table and column lists in the same way, so each
            // array must match an Index call in Up. Up created seven indexes, and all seven are
            // dropped here.
            DropIndex("Stock.PickListUserRelation", new[] { "PickListInternalId" });
            DropIndex("Stock.PickListUserGroupRelation", new[] { "PickListInternalId" });
            DropIndex("Stock.PickListItemRelation", new[] { "PickListInternalId" });
            DropIndex("Stock.PickListItemRelation", new[] { "ItemInternalId" });
            DropIndex("Stock.PickListCARelation", new[] { "PickListInternalId" });
            DropIndex("Stock.PickListCARelation", new[] { "CADefinitionInternalId" });
            DropIndex("Stock.PickListCARelation", new[] { "CALevelInternalId" });
            // The relation tables are dropped before Stock.PickList, which is the principal table
            // for all four. Each removedAnnotations block repeats the annotation pair that Up
            // attached to that table, so those annotations are removed together with it.
            DropTable("Stock.PickListUserRelation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListUserRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListUserRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Repeats the user group table's two annotation keys exactly as Up declared them.
            DropTable("Stock.PickListUserGroupRelation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListUserGroupRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListUserGroupRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Dropping this table also removes its link to Stock.Item. Stock.Item itself is left
            // untouched.
            DropTable("Stock.PickListItemRelation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListItemRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListItemRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // This table referenced both cost allocation tables. Those two tables stay in place,
            // and only this table's link to them is removed.
            DropTable("Stock.PickListCARelation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickListCARelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickListCARelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Stock.PickList goes last, because by this point the seven foreign key drops above
            // have removed every reference to it.
            DropTable("Stock.PickList",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PickList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_PickList_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
