/*
 * Adds two optional string columns, each up to 50 characters, to
 * AccessControl.CustomerSettingsView, and removes them again on rollback.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ApexCredentialsAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.CustomerSettingsView", "ApexClientId", c => c.String(maxLength: 50));
            AddColumn("AccessControl.CustomerSettingsView", "ApexSecret", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            // Drops the columns in the reverse of the order Up adds them.
            DropColumn("AccessControl.CustomerSettingsView", "ApexSecret");
            DropColumn("AccessControl.CustomerSettingsView", "ApexClientId");
        }
    }
}
