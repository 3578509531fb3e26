namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ClientLogsPostIntervalAddedToTheSettings : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ClientLogsPostIntervalAddedToTheSettings));

        string IMigrationMetadata.Id
        {
            get { return "201905311228517_ClientLogsPostIntervalAddedToTheSettings"; }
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
            AddColumn("Stock.SettingsView", "ClientLogsPostInterval", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "ClientLogsPostInterval");
        }
    }
}
