namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class settingsView_enablePredefinedPickLists : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(settingsView_enablePredefinedPickLists));
        
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "EnablePredefinedPickLists", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "EnablePredefinedPickLists");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909051810305_settingsView_enablePredefinedPickLists"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
