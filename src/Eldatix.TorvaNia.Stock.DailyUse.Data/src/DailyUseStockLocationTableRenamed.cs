namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class DailyUseStockLocationTableRenamed : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DailyUseStockLocationTableRenamed));
        
        string IMigrationMetadata.Id
        {
            get { return "201706291302297_DailyUseStockLocationTableRenamed"; }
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
            MoveTable(name: "dbo.DailyUseStockLocation", newSchema: "Stock");
        }
        
        public override void Down()
        {
            MoveTable(name: "Stock.DailyUseStockLocation", newSchema: "dbo");
        }
    }
}
