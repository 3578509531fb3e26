using System;
using System.Data.Entity.Migrations;
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AssembliesConsolidatedMigrations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AssembliesConsolidatedMigrations));
        
        string IMigrationMetadata.Id
        {
            get { return "201907081338183_AssembliesConsolidatedMigrations"; }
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
            CreateTable(
                "Stock.AssemblyItemRelation",
                c => new
                    {
                        CustomerId = c.Int(nullable: false),
                        CreatedById = c.Int(nullable: false),
                        ModifiedById = c.String(),
                        LastModifiedById = c.Int(nullable: false),
                        DeletedById = c.String(),
                        InternalId = c.Int(nullable: false),
                        InternalAssemblyId = c.String(nullable: false, maxLength: 50),
                        InternalAssemblyItemId = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        ModifiedAtBuildingId = c.Int(nullable: false),
                        ModifiedAtBuilding = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedAtBuilding = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AssemblyItemRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_AssemblyItemRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.Item", t => t.InternalAssemblyId)
                .ForeignKey("Stock.Item", t => t.InternalAssemblyItemId)
                .Index(t => t.InternalAssemblyId)
                .Index(t => t.InternalAssemblyItemId);
            
            AddColumn("Stock.Item", "IsAssembly", c => c.Boolean(nullable: false));
            AddColumn("Stock.SettingsView", "AreAssembliesAllowed", c => c.Boolean(nullable: false));
            AddColumn("Stock.Event", "SynchronizedOn", c => c.DateTimeOffset(precision: 7));
            AlterColumn("Stock.Pick", "StockLocationId", c => c.String(maxLength: 50));
            DropColumn("Stock.Event", "TransactionId");
            DropColumn("Stock.Event", "IsDeleted");
        }
        
        public override void Down()
        {
            AddColumn("Stock.Event", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("Stock.Event", "TransactionId", c => c.String(maxLength: 64));
            DropForeignKey("Stock.AssemblyItemRelation", "InternalAssemblyItemId", "Stock.Item");
            DropForeignKey("Stock.AssemblyItemRelation", "InternalAssemblyId", "Stock.Item");
            DropIndex("Stock.AssemblyItemRelation", new[] { "InternalAssemblyItemId" });
            DropIndex("Stock.AssemblyItemRelation", new[] { "InternalAssemblyId" });
            AlterColumn("Stock.Pick", "StockLocationId", c => c.String(nullable: false, maxLength: 50));
            DropColumn("Stock.Event", "SynchronizedOn");
            DropColumn("Stock.SettingsView", "AreAssembliesAllowed");
            DropColumn("Stock.Item", "IsAssembly");
            DropTable("Stock.AssemblyItemRelation",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AssemblyItemRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_AssemblyItemRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
