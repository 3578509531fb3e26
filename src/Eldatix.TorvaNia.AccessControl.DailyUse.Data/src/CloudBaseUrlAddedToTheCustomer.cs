/*
 * Adds a nullable CloudBaseUrl string column of up to 400 characters to
 * AccessControl.CustomerSettingsView; Down drops it, and any stored values go with it.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CloudBaseUrlAddedToTheCustomer : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.CustomerSettingsView", "CloudBaseUrl", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.CustomerSettingsView", "CloudBaseUrl");
        }
    }
}
