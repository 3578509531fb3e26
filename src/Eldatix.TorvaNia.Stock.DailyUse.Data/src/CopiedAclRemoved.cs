namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CopiedAclRemoved : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropForeignKey("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId", "Stock.ItemDeviceAssignment");
            DropForeignKey("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId", "Stock.ItemLocationAssignment");
            DropForeignKey("Stock.StockLocationAcl", "InternalStockLocationId", "Stock.StockLocation");
            DropIndex("Stock.ItemDeviceAssignmentAcl", new[] { "InternalItemDeviceAssignmentId" });
            DropIndex("Stock.ItemLocationAssignmentAcl", new[] { "InternalItemLocationAssignmentId" });
            DropIndex("Stock.StockLocationAcl", new[] { "InternalStockLocationId" });
            DropTable("Stock.ItemDeviceAssignmentAcl",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemDeviceAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemDeviceAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.ItemLocationAssignmentAcl",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemLocationAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemLocationAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.StockLocationAcl",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StockLocationAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_StockLocationAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        public override void Down()
        {
            CreateTable(
                "Stock.StockLocationAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalStockLocationId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StockLocationAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_StockLocationAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            CreateTable(
                "Stock.ItemLocationAssignmentAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalItemLocationAssignmentId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemLocationAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemLocationAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            CreateTable(
                "Stock.ItemDeviceAssignmentAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CompanyId = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        TypePath = c.String(nullable: false, maxLength: 100),
                        PropertyBag_PropertyMapId = c.Int(nullable: false),
                        InternalItemDeviceAssignmentId = c.Int(nullable: false),
                        CreatedByWorkerId = c.String(nullable: false, maxLength: 150),
                        AccessRights = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Version = c.Int(nullable: false),
                        EntityState = c.String(nullable: false, maxLength: 50),
                        EntityStateCreated = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedByWorkerId = c.String(nullable: false, maxLength: 50),
                        EntityStateChanged = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemDeviceAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemDeviceAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            CreateIndex("Stock.StockLocationAcl", "InternalStockLocationId");
            CreateIndex("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId");
            CreateIndex("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId");
            AddForeignKey("Stock.StockLocationAcl", "InternalStockLocationId", "Stock.StockLocation", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId", "Stock.ItemLocationAssignment", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId", "Stock.ItemDeviceAssignment", "InternalId", cascadeDelete: true);
        }

        string IMigrationMetadata.Id
        {
            get { return "201612270705522_CopiedAclRemoved"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(CopiedAclRemoved));
    }
}
