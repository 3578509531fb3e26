namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class SettingsViewUpdateWithInventorySettings : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "IsInventorySendAutomaticallyWhenFinished", c => c.Boolean(nullable: false));
            AddColumn("Stock.SettingsView", "InventoryReceiversInternal", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "InventoryReceiversInternal");
            DropColumn("Stock.SettingsView", "IsInventorySendAutomaticallyWhenFinished");
        }
    }
}
