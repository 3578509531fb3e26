/*
 * Defines an Entity Framework code-first migration that adds the AccessControl.OneTimeCredential
 * table when applied and removes it when rolled back. Up and Down mirror each other: Down drops
 * exactly the table Up creates and lists the same two annotation keys as removed, so applying and
 * then reverting leaves the schema as it was.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class OneTimeCredentialAddedToSfiDb : DbMigration
    {
        public override void Up()
        {
            // Every column is required, and InternalId is database-generated and the only key, so
            // OneTimeCredentialId, UserKeyId and SecurityQuestionResponseId get no uniqueness or
            // foreign-key constraint here. The annotations attach filter definitions keyed by
            // CustomerId and IsDeleted to the table.
            CreateTable(
                "AccessControl.OneTimeCredential",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        CustomerId = c.Int(nullable: false),
                        OneTimeCredentialId = c.String(nullable: false, maxLength: 100),
                        UserKeyId = c.String(nullable: false, maxLength: 100),
                        RoleName = c.String(nullable: false, maxLength: 50),
                        SecurityQuestionResponseId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedSequenceId = c.Int(nullable: false),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_OneTimeCredential_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_OneTimeCredential_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // Passing the same annotation keys as removedAnnotations keeps the recorded table
            // annotations in step with the dropped table.
            DropTable("AccessControl.OneTimeCredential",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_OneTimeCredential_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_OneTimeCredential_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
