namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddStepTypeForCALevel : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddStepTypeForCALevel));
        
        string IMigrationMetadata.Id
        {
            get { return "201612231025418_AddStepTypeForCALevel"; }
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
            AddColumn("Stock.CostAllocationLevel", "StepType", c => c.Int(nullable: false));
        }

        public override void Down()
        {
            DropColumn("Stock.CostAllocationLevel", "StepType");
        }
    }
}
