namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class customerTrialAndMessage : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(customerTrialAndMessage));
        
        string IMigrationMetadata.Id
        {
            get { return "201709051220132_customerTrialAndMessage"; }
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
            AddColumn("AccessControl.CustomerSettingsView", "IsTrial", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("AccessControl.CustomerSettingsView", "TrialExpiration", c => c.DateTimeOffset(nullable: true, precision: 7));
            AddColumn("AccessControl.CustomerSettingsView", "MessageToCustomer", c => c.String(maxLength: 200));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.CustomerSettingsView", "MessageToCustomer");
            DropColumn("AccessControl.CustomerSettingsView", "TrialExpiration");
            DropColumn("AccessControl.CustomerSettingsView", "IsTrial");
        }
    }
}
