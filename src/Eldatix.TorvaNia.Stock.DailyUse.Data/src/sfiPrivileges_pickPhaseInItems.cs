using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class sfiPrivileges_pickPhaseInItems : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ShopFloorPrivileges", "CanPickPhaseInItems", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ShopFloorPrivileges", "CanPickPhaseInItems");
        }
    }
}
