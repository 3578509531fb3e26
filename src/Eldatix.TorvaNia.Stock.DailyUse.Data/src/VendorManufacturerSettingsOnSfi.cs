/*
 * Entity Framework migration that creates the Stock.ManufacturerSettings table and adds a required
 * VendorId column to Stock.VendorSettings. Down reverses the two steps in the opposite order,
 * dropping the column first and then the table. The table carries customer, version, soft-delete
 * and audit columns. It also carries annotations naming DynamicFilters definitions for CustomerId
 * and IsDeleted.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public sealed partial class VendorManufacturerSettingsOnSfi : DbMigration
    {
        public override void Up()
        {
            // InternalId is the primary key but is not declared as an identity, so each insert
            // must supply it.
            CreateTable(
                    "Stock.ManufacturerSettings",
                    c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Name = c.String(maxLength: 100),
                        Id = c.String(maxLength: 50),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Version = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        VendorInternalId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                    annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_ManufacturerSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ManufacturerSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);

            AddColumn("Stock.VendorSettings", "VendorId", c => c.String(nullable: false, maxLength: 50));
        }

        public override void Down()
        {
            DropColumn("Stock.VendorSettings", "VendorId");
            // removedAnnotations repeats the two filter annotations given to CreateTable in Up, so
            // their removal is recorded together with the table.
            DropTable("Stock.ManufacturerSettings",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ManufacturerSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ManufacturerSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
