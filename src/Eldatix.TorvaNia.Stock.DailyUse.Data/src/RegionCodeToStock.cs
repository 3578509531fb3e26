namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class RegionCodeToStock : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Stock", "RegionCode", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.Stock", "RegionCode");
        }
    }
}
