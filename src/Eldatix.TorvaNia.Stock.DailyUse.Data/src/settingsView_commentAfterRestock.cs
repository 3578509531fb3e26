namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class settingsView_commentAfterRestock : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "ShouldCommentAfterRestock", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "ShouldCommentAfterRestock");
        }
    }
}
