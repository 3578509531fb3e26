#pragma warning disable CS1591

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class itemAction_assignmentRule : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemAction_assignmentRule));
        
        string IMigrationMetadata.Id
        {
            get { return "202207080523319_itemAction_assignmentRule"; }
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
            AddColumn("Stock.ItemAction", "Rule", c => c.Int(nullable: true));
            AddColumn("Stock.DailyUseItemAction", "Rule", c => c.Int(nullable: true));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseItemAction", "Rule");
            DropColumn("Stock.ItemAction", "Rule");
        }
    }
}
