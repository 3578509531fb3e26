namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class TransferListSettingRemoved : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(TransferListSettingRemoved));
        
        string IMigrationMetadata.Id
        {
            get { return "201911210632021_TransferListSettingRemoved"; }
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
            DropColumn("Stock.SettingsView", "ShowCompletePickedInTransferList");
        }
        
        public override void Down()
        {
            AddColumn("Stock.SettingsView", "ShowCompletePickedInTransferList", c => c.Boolean(nullable: false));
        }
    }
}
