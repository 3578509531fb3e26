namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class StockLocation_IsDisabled : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StockLocation_IsDisabled));
        
        public override void Up()
        {
            AddColumn("Stock.StockLocation", "IsDisabled", c => c.Boolean(nullable: false));
            AddColumn("Stock.DailyUseStockLocation", "IsDisabled", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseStockLocation", "IsDisabled");
            DropColumn("Stock.StockLocation", "IsDisabled");
        }

        string IMigrationMetadata.Id
        {
            get { return "201804200754431_StockLocation_IsDisabled"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
