/*
 * Defines an Entity Framework code-first migration that creates the AccessControl.DailyUseUserKey
 * table, with one filter annotation keyed on CustomerId, on Up and drops it on Down. Down removes
 * the same table and annotation, so the two steps are inverses.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class newDailyUseUserKey : DbMigration
    {
        public override void Up()
        {
            // KeyCardSerialNumber is the only nullable column, so a row can exist with no card
            // serial number. Every string column is capped, with DailyUseUserKeyId at 25
            // characters and the key values at 50. An IsDeleted column exists, but only CustomerId
            // carries a filter annotation.
            CreateTable(
                "AccessControl.DailyUseUserKey",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        DailyUseUserKeyId = c.String(nullable: false, maxLength: 25),
                        CustomerId = c.Int(nullable: false),
                        UserKeyValue = c.String(nullable: false, maxLength: 50),
                        KeyCardSerialNumber = c.Int(),
                        KeyValue = c.String(nullable: false, maxLength: 50),
                        CustomerNumber = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedSequenceId = c.Int(nullable: false),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseUserKey_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // Lists the single annotation added in Up as removed, so the rollback undoes both the
            // table and its annotation.
            DropTable("AccessControl.DailyUseUserKey",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseUserKey_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
