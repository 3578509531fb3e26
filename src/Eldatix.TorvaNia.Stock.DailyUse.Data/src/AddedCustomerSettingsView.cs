/*
 * Creates the Stock.CustomerSettingsView table, which holds per-customer settings fields and audit
 * columns under a database-generated key, and drops it again on rollback. Up and Down carry the
 * same two dynamic-filter annotations, so the table's annotations are added and removed together.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class AddedCustomerSettingsView : DbMigration
    {
        /// <summary>
        /// Every column is declared not nullable, so each insert must supply all ten values other
        /// than the identity key; string columns are capped at 50 characters.
        /// </summary>
        public override void Up()
        {
            // HasEnabledSerialNumberHandling is stored as an integer, while HasFillToParItems is a
            // boolean, and InventoryValidationType is also an integer. OriginalModifiedOn keeps
            // the UTC offset and seven fractional-second digits, and InternalId is both the
            // identity column and the primary key.
            CreateTable(
                "Stock.CustomerSettingsView",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        RowVersion = c.Binary(nullable: false),
                        CopyExchangeSerialNumber = c.String(nullable: false, maxLength: 50),
                        HasEnabledSerialNumberHandling = c.Int(nullable: false),
                        HasFillToParItems = c.Boolean(nullable: false),
                        InventoryValidationType = c.Int(nullable: false),
                        SerialNumberPattern = c.String(nullable: false, maxLength: 50),
                        OriginalModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedLocalAppUser = c.String(nullable: false, maxLength: 50),
                        OriginalModifiedLocalAppUser = c.String(nullable: false, maxLength: 50),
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
            // The removed annotations repeat the keys and values added in Up, so dropping the
            // table also clears its filter annotations.
            DropTable("Stock.CustomerSettingsView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
