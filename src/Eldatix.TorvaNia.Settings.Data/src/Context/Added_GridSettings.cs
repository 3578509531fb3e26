/*
 * Adds the Settings.GridSettings table on upgrade and drops it on downgrade, as an Entity
 * Framework code-first migration whose Id and target model come from the other partial
 * declaration. Up and Down carry the same two dynamic-filter annotations, for CustomerId and
 * IsDeleted, so the model stays consistent in both directions.
 */
namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Added_GridSettings : DbMigration
    {
        public override void Up()
        {
            // The integer identity InternalId is the primary key. The string Id is a separate
            // required column of up to 100 characters, and only UserId is optional and unbounded
            // in length.
            CreateTable(
                "Settings.GridSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Id = c.String(nullable: false, maxLength: 100),
                        ClientId = c.String(nullable: false, maxLength: 100),
                        UserId = c.String(),
                        ColumnsOrder = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        Status = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_GridSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_GridSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // The removed annotations must match those added in Up, so the filter definitions
            // leave the model together with the table.
            DropTable("Settings.GridSettings",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_GridSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_GridSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
