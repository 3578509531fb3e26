/*
 * Creates the AccessControl.CustomerSettingsView table on upgrade and drops it on downgrade,
 * carrying the same two DynamicFilters annotations in both directions. Up and Down must stay
 * mirror images, so that a rollback leaves the schema as it was before.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddedAccessControlCustomerSettingsViewMap : DbMigration
    {
        public override void Up()
        {
            // InternalId is the identity primary key. Id, CustomerId and the four audit columns
            // are required strings of at most 50 characters, while Name and Version may be null.
            // The two offset columns use precision 7.
            CreateTable(
                "AccessControl.CustomerSettingsView",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Id = c.String(nullable: false, maxLength: 50),
                        Name = c.String(maxLength: 50),
                        Version = c.Binary(),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        RegistrationNumberPrefix = c.Int(nullable: false),
                        RegistrationNumberSuffix = c.Boolean(nullable: false),
                        DailyInventoryScheduleRegistrationNumberPrefix = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // Lists the same two annotation keys as Up, so the filter metadata recorded for the
            // table is removed together with it.
            DropTable("AccessControl.CustomerSettingsView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
