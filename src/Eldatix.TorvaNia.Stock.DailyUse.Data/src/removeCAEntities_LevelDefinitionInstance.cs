namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class removeCAEntities_LevelDefinitionInstance : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(removeCAEntities_LevelDefinitionInstance));
        
        string IMigrationMetadata.Id
        {
            get { return "202009180805235_removeCAEntities_LevelDefinitionInstance"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            DropForeignKey("Stock.CostAllocationLevelAcl", "LevelInternalId", "Stock.CostAllocationLevel");
            DropForeignKey("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId", "Stock.CostAllocationDefinition");
            DropForeignKey("Stock.CostAllocationInstanceAcl", "UnitInternalId", "Stock.CostAllocationInstance");
            DropIndex("Stock.CostAllocationLevelAcl", new[] { "LevelInternalId" });
            DropIndex("Stock.CostAllocationDefinitionAcl", new[] { "DefinitionInternalId" });
            DropIndex("Stock.CostAllocationInstanceAcl", new[] { "UnitInternalId" });
            DropTable("Stock.CostAllocationLevelAcl", removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationLevelAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationLevelAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            
            DropTable("Stock.CostAllocationDefinitionAcl", removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationDefinitionAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationDefinitionAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            
            DropTable("Stock.CostAllocationInstanceAcl", removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CostAllocationInstanceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CostAllocationInstanceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            
        }
        
        public override void Down()
        {
            CreateTable(
                "Stock.CostAllocationInstanceAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        InstanceId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        DefinitionId = c.Int(nullable: false),
                        UnitInternalId = c.Int(nullable: false),
                        PriceArticleNo = c.String(nullable: false, maxLength: 150),
                        UnitId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationInstanceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationInstanceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);
            
            CreateTable(
                "Stock.CostAllocationDefinitionAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        DefinitionId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        Level = c.Int(nullable: false),
                        DefinitionInternalId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        CostAllocId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinitionAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinitionAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);
            
            CreateTable(
                "Stock.CostAllocationLevelAcl",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        OrganizationId = c.String(nullable: false, maxLength: 50),
                        LevelId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        CostAllocId = c.Int(nullable: false),
                        LevelInternalId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        IsDefault = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        LastChangedByUserId = c.String(nullable: false, maxLength: 50),
                        LastChangedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedByUserId = c.String(nullable: false, maxLength: 50),
                        CreatedUtc = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevelAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevelAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.InternalId);
            
            CreateIndex("Stock.CostAllocationInstanceAcl", "UnitInternalId");
            CreateIndex("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId");
            CreateIndex("Stock.CostAllocationLevelAcl", "LevelInternalId");
            AddForeignKey("Stock.CostAllocationInstanceAcl", "UnitInternalId", "Stock.CostAllocationInstance", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId", "Stock.CostAllocationDefinition", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.CostAllocationLevelAcl", "LevelInternalId", "Stock.CostAllocationLevel", "InternalId", cascadeDelete: true);
        }
    }
}
