namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CodeEntityAdded : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CodeEntityAdded));
        
        string IMigrationMetadata.Id
        {
            get { return "201707111233356_CodeEntityAdded"; }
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
            this.CreateTable(
                "Stock.CodeEntity",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 50),
                        Description = c.String(nullable: false, maxLength: 50),
                        CodeType = c.String(nullable: false, maxLength: 50),
                        SequenceNumber = c.Int(nullable: false),
                        Parent = c.String(nullable: false, maxLength: 50),
                        Level = c.Int(nullable: false),
                        IsLeaf = c.Boolean(nullable: false),
                        IsInUse = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        CreatedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_CodeEntity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CodeEntity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            this.CreateTable(
                "Stock.DailyUseCodeEntity",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        CodeEntityName = c.String(nullable: false, maxLength: 50),
                        DailyUseCodeEntityId = c.String(nullable: false, maxLength: 50),
                        FacilityId = c.String(nullable: false, maxLength: 50),
                        CounterValue = c.Int(nullable: false),
                        Epoch = c.Int(),
                        StationId = c.String(nullable: false, maxLength: 50),
                        Deleted = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        RefereceId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        CreatedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseCodeEntity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            this.DropTable("Stock.DailyUseCodeEntity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseCodeEntity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            this.DropTable("Stock.CodeEntity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_CodeEntity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CodeEntity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
