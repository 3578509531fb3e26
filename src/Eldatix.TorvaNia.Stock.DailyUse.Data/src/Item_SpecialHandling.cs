namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Item_SpecialHandling : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "HasSpecialHandling", c => c.Boolean(nullable: false));
            AddColumn("Stock.ShopFloorPrivileges", "CanChangeQuantityDuringPick", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ShopFloorPrivileges", "CanChangeQuantityDuringPick");
            DropColumn("Stock.Item", "HasSpecialHandling");
        }
    }
}
