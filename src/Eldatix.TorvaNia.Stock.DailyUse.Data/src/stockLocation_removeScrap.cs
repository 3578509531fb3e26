namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class stockLocation_removeScrap : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.StockLocation", "HandlingScrap");
        }
        
        public override void Down()
        {
            AddColumn("Stock.StockLocation", "HandlingScrap", c => c.Boolean(nullable: false));
        }
    }
}
