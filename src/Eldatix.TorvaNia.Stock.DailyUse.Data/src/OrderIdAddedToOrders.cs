namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class OrderIdAddedToOrders : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ItemActionList", "ItemActionListId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionList", "ItemActionListId");
        }
    }
}
