namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class PickQuantityRemovedFromSettingsView : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.SettingsView", "DefaultQuantityType");
            DropColumn("Stock.SettingsView", "DefaultQuantityValue");
        }
        
        public override void Down()
        {
            AddColumn("Stock.SettingsView", "DefaultQuantityValue", c => c.Int(nullable: false));
            AddColumn("Stock.SettingsView", "DefaultQuantityType", c => c.String(maxLength: 4000));
        }
    }
}
