using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class itemAction_lineReference : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ItemAction", "LineReference", c => c.String(true, 400));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemAction", "LineReference");
        }
    }
}
