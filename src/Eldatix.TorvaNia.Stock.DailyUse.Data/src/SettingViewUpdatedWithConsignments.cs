namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class SettingViewUpdatedWithConsignments : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SettingViewUpdatedWithConsignments));
        
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "AreConsignmentsAllowed", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "AreConsignmentsAllowed");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201710261614329_SettingViewUpdatedWithConsignments"; }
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
