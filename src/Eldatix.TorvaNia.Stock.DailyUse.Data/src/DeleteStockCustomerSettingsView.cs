namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public sealed partial class DeleteStockCustomerSettingsView : DbMigration
    {
        public override void Up()
        {
            DropTable("Stock.CustomerSettingsView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        public override void Down()
        {
            CreateTable(
                "Stock.CustomerSettingsView",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.String(nullable: false, maxLength: 50),
                        FirstVersion = c.String(maxLength: 50),
                        RowVersion = c.Binary(),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Version = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Status = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomerSettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomerSettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
    }
}
