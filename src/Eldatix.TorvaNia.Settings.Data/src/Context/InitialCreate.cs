/*
 * Defines the schema migration that creates three tables in the Settings schema and removes them
 * again. Up creates CustomerSettings and SettingGroup as standalone tables, then SettingValue,
 * which references SettingGroup through SettingGroupInternalId with cascade delete and an index on
 * that column. Down works in reverse order: it removes the foreign key and index, drops
 * SettingValue, and only then drops the SettingGroup table it pointed to. This partial class pairs
 * with the metadata half that supplies the migration Id and the Target resource.
 */
namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Each table gets an identity int InternalId as its primary key. Key, CustomerId and the
        /// audit user columns are capped at 50 characters, and the DateTimeOffset columns use
        /// precision 7.
        /// </summary>
        public override void Up()
        {
            // CustomerSettings stores Value as non-null binary rather than text. The annotations
            // attach filter definitions, keyed by the CustomerId and IsDeleted columns, to the
            // table.
            CreateTable(
                "Settings.CustomerSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Key = c.String(nullable: false, maxLength: 50),
                        Value = c.Binary(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Status = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            // SettingGroup is created before SettingValue because SettingValue's foreign key needs
            // the referenced table to exist.
            CreateTable(
                "Settings.SettingGroup",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Key = c.String(nullable: false, maxLength: 50),
                        Description = c.String(maxLength: 100),
                    })
                .PrimaryKey(t => t.InternalId);
            
            // Deleting a SettingGroup row also deletes its SettingValue rows through the cascade.
            // Unlike CustomerSettings, Key here is nullable and DefaultValue is text of up to 4000
            // characters.
            CreateTable(
                "Settings.SettingValue",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        Key = c.String(maxLength: 50),
                        SettingGroupInternalId = c.Int(nullable: false),
                        DefaultValue = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 50),
                        DisplayName = c.String(maxLength: 400),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Status = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SettingValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SettingValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Settings.SettingGroup", t => t.SettingGroupInternalId, cascadeDelete: true)
                .Index(t => t.SettingGroupInternalId);
            
        }
        
        public override void Down()
        {
            // The relationship goes first, undoing the last step of Up.
            DropForeignKey("Settings.SettingValue", "SettingGroupInternalId", "Settings.SettingGroup");
            // The index on SettingGroupInternalId is removed next, matching the Index call in Up.
            DropIndex("Settings.SettingValue", new[] { "SettingGroupInternalId" });
            // The drop receives the same annotation keys that CreateTable attached, so both
            // directions describe the same annotated table.
            DropTable("Settings.SettingValue", new Dictionary<string, object>
            {
                { "DynamicFilter_SettingValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                { "DynamicFilter_SettingValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
            });
            // SettingGroup can only be dropped after SettingValue, whose foreign key referenced
            // it.
            DropTable("Settings.SettingGroup");
            // CustomerSettings has no relationships, so its position in the drop order is free.
            DropTable("Settings.CustomerSettings", new Dictionary<string, object>
            {
                { "DynamicFilter_CustomerSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                { "DynamicFilter_CustomerSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
            });
        }
    }
}
