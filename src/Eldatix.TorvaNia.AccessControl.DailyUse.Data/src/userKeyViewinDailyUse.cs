/*
 * Creates the AccessControl.UserKeyView table, whose rows each point at one UserView row through
 * InternalUserId. The table annotations register two EntityFramework.DynamicFilters definitions,
 * on CustomerId and IsDeleted. Down undoes Up by dropping the foreign key, then the index, then
 * the table.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class userKeyViewinDailyUse : DbMigration
    {
        public override void Up()
        {
            // InternalId is a non-null int without identity: true, so the database generates no
            // key values and every insert must supply one. cascadeDelete means deleting a UserView
            // row also deletes its key rows.
            CreateTable(
                "AccessControl.UserKeyView",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        BusinessId = c.String(nullable: false, maxLength: 25),
                        InternalUserId = c.Int(nullable: false),
                        UserId = c.String(nullable: false, maxLength: 50),
                        InternalAddedByUserId = c.Int(nullable: false),
                        AddedByUserId = c.String(nullable: false, maxLength: 50),
                        TenantId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        CustomerName = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        DataVersionUpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserKeyView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserKeyView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("AccessControl.UserView", t => t.InternalUserId, cascadeDelete: true)
                .Index(t => t.InternalUserId);
            
        }
        
        public override void Down()
        {
            // Constraint and index go first, in the reverse of the order Up built them, before the
            // table itself is dropped.
            DropForeignKey("AccessControl.UserKeyView", "InternalUserId", "AccessControl.UserView");
            DropIndex("AccessControl.UserKeyView", new[] { "InternalUserId" });
            // The removed annotations repeat the two filter entries from Up, so the filter
            // definitions are removed together with the table.
            DropTable("AccessControl.UserKeyView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserKeyView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserKeyView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
