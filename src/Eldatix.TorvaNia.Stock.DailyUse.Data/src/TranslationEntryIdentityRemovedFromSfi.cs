/*
 * Rebuilds the Stock.ItemTranslation and Stock.TranslationEntry tables so that
 * TranslationEntry.InternalId is no longer a database-generated identity column, and Down rebuilds
 * them with identity restored. Both directions drop both tables and recreate them, so every
 * existing row in either table is lost rather than carried over. Each direction follows the same
 * order: remove constraints that involve the tables, drop the dependent ItemTranslation before
 * TranslationEntry, create ItemTranslation, create TranslationEntry, and only then link the two
 * with an index and a foreign key.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class TranslationEntryIdentityRemovedFromSfi : DbMigration
    {
        /// <summary>
        /// After Up, InternalId in both recreated tables has no identity, so every insert into them
        /// must supply its own key value.
        /// </summary>
        public override void Up()
        {
            // The foreign key and index on TranslationEntryInternalId are removed first, because
            // TranslationEntry cannot be dropped while ItemTranslation still references it.
            DropForeignKey("Stock.ItemTranslation", "TranslationEntryInternalId", "Stock.TranslationEntry");
            DropIndex("Stock.ItemTranslation", new[] { "TranslationEntryInternalId" });
            DropForeignKey("Stock.ItemTranslation", "ItemInternalId", "Stock.Item");
            DropIndex("Stock.ItemTranslation", new[] { "ItemInternalId" });
            // The two DynamicFilter annotations are recorded as removed along with the table, and
            // the same pair is attached again when the table is recreated.
            DropTable("Stock.ItemTranslation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Dropped after ItemTranslation, which references it.
            DropTable("Stock.TranslationEntry");
            // Recreated with only its Item foreign key, because TranslationEntry does not exist
            // yet at this point. With cascade delete, deleting an Item row also deletes its
            // translations.
            CreateTable(
                "Stock.ItemTranslation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemInternalId = c.Int(nullable: false),
                        Title = c.String(nullable: false, maxLength: 50),
                        TranslationEntryInternalId = c.Int(nullable: false),
                        Value = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedBy = c.Int(nullable: false),
                        CreatedUserName = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedUserName = c.String(nullable: false, maxLength: 50),
                        LastModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.Item", t => t.ItemInternalId, cascadeDelete: true)
                .Index(t => t.ItemInternalId);
            
            // InternalId is declared without identity: true, which is the change this migration
            // makes.
            CreateTable(
                "Stock.TranslationEntry",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        LanguageCode = c.String(maxLength: 16),
                        Value = c.String(maxLength: 400),
                        CreatedBy = c.Int(nullable: false),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.InternalId);
            
            // The link to TranslationEntry is added last, once both tables exist. With cascade
            // delete, deleting a TranslationEntry row also deletes the ItemTranslation rows that
            // point at it.
            CreateIndex("Stock.ItemTranslation", "TranslationEntryInternalId");
            AddForeignKey("Stock.ItemTranslation", "TranslationEntryInternalId", "Stock.TranslationEntry", "InternalId", cascadeDelete: true);
            
        }
        
        /// <summary>
        /// Reverses Up by rebuilding both tables again, so rows written under the non-identity
        /// schema are discarded as well.
        /// </summary>
        public override void Down()
        {
            // Only the Item foreign key is dropped explicitly here; the TranslationEntry foreign
            // key belongs to ItemTranslation and is removed when that table is dropped.
            DropForeignKey("Stock.ItemTranslation", "ItemInternalId", "Stock.Item");
            DropIndex("Stock.ItemTranslation", new[] { "ItemInternalId" });
            DropTable("Stock.ItemTranslation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.TranslationEntry");
            CreateTable(
                "Stock.ItemTranslation",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemInternalId = c.Int(nullable: false),
                        Title = c.String(nullable: false, maxLength: 50),
                        TranslationEntryInternalId = c.Int(nullable: false),
                        Value = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedBy = c.Int(nullable: false),
                        CreatedUserName = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedUserName = c.String(nullable: false, maxLength: 50),
                        LastModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.Item", t => t.ItemInternalId, cascadeDelete: true)
                .Index(t => t.ItemInternalId);
            
            // identity: true restores database-generated keys, and it is the only difference
            // between the schemas built by Up and by Down.
            CreateTable(
                "Stock.TranslationEntry",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        LanguageCode = c.String(maxLength: 16),
                        Value = c.String(maxLength: 400),
                        CreatedBy = c.Int(nullable: false),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.InternalId);
            
            // As in Up, the cross-table index and foreign key come last, after TranslationEntry
            // exists again.
            CreateIndex("Stock.ItemTranslation", "TranslationEntryInternalId");
            AddForeignKey("Stock.ItemTranslation", "TranslationEntryInternalId", "Stock.TranslationEntry", "InternalId", cascadeDelete: true);
        }
    }
}
