namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CustomerImageIsNotRequiredAnyMoreInTheSettings : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CustomerImageIsNotRequiredAnyMoreInTheSettings));
        
        string IMigrationMetadata.Id
        {
            get { return "201701310711236_CustomerImageIsNotRequiredAnyMoreInTheSettings"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AlterColumn("Stock.CustomerSettingsView", "MimeType", c => c.String(maxLength: 50));
            AlterColumn("Stock.CustomerSettingsView", "Content", c => c.Binary());
        }
        
        public override void Down()
        {
            AlterColumn("Stock.CustomerSettingsView", "Content", c => c.Binary(nullable: false));
            AlterColumn("Stock.CustomerSettingsView", "MimeType", c => c.String(nullable: false, maxLength: 50));
        }
    }
}
