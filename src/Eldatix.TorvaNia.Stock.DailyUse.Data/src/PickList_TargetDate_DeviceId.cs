namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class PickList_TargetDate_DeviceId : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.PickList", "TargetDate", c => c.DateTimeOffset(nullable: true, precision: 7));
            AddColumn("Stock.PickList", "DeviceId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.PickList", "DeviceId");
            DropColumn("Stock.PickList", "TargetDate");
        }
    }
}
