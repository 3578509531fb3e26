using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class item_hasReturnDuringPick : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "HasReturnDuringPick", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "IsReasonCodeForRecycleMandatory", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "ReasonCodeForRecycleInternal", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "ReasonCodeForRecycleInternal");
            DropColumn("Stock.SettingsView", "IsReasonCodeForRecycleMandatory");
            DropColumn("Stock.Item", "HasReturnDuringPick");
        }
    }
}
