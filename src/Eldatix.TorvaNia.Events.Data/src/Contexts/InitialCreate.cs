/*
 * Defines an Entity Framework code-first migration whose Up creates the Events.DevicePickedItem
 * table and whose Down drops it again. Up and Down attach the same two DynamicFilter annotation
 * keys, one for CustomerId and one for IsDeleted, so keep these keys and the table name identical
 * in both methods when changing either.
 */
namespace Eldatix.TorvaNia.Events.Data.Contexts
{
    using System;    
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    // ReSharper disable ArrangeThisQualifier
    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantExplicitArrayCreation
    
    /// <summary>
    ///     Initial Create
    /// </summary>
    public sealed partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            // InternalId is the identity primary key, so the database assigns it. DeviceId and
            // ItemId are required strings with no length limit, while the audit name columns and
            // SchemaVersion are capped at 50 characters. Both timestamps use precision 7.
            this.CreateTable(
            "Events.DevicePickedItem",
            c => new
                {
                    InternalId = c.Int(nullable: false, identity: true),
                    DeviceId = c.String(nullable: false),
                    ItemId = c.String(nullable: false),
                    CustomerId = c.Int(nullable: false),
                    SchemaVersion = c.String(nullable: false, maxLength: 50),
                    OperationIndex = c.Int(nullable: false),
                    IsDeleted = c.Boolean(nullable: false),
                    ConcurrencyStamp = c.Int(nullable: false),
                    CreatedBy = c.String(nullable: false, maxLength: 50),
                    CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    UpdatedBy = c.String(nullable: false, maxLength: 50),
                    UpdatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                },
            annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DevicePickedItem_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_DevicePickedItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
            .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // The removedAnnotations must list exactly the annotations added in Up so that rolling
            // back removes the same filter metadata.
            this.DropTable(
            "Events.DevicePickedItem",
            removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DevicePickedItem_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_DevicePickedItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
