namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CostAllocationStructureDefinition0IdIsNotRequired : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CostAllocationStructureDefinition0IdIsNotRequired));
        
        string IMigrationMetadata.Id
        {
            get { return "201701241148284_CostAllocationStructureDefinition0IdIsNotRequired"; }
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
            AlterColumn("Stock.CostAllocationStructure", "Definition0Id", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.CostAllocationStructure", "Definition0Id", c => c.String(nullable: false, maxLength: 50));
        }
    }
}
