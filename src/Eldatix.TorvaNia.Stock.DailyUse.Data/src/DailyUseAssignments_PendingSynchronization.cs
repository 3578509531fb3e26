namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class DailyUseAssignments_PendingSynchronization : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DailyUseAssignments_PendingSynchronization));
        
        string IMigrationMetadata.Id
        {
            get { return "202503191229411_DailyUseAssignments_PendingSynchronization"; }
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
            AddColumn("Stock.DailyUseItemDeviceAssignment", "PendingSynchronization", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.DailyUseItemLocationAssignment", "PendingSynchronization", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseItemLocationAssignment", "PendingSynchronization");
            DropColumn("Stock.DailyUseItemDeviceAssignment", "PendingSynchronization");
        }
    }
}
