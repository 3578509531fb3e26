/*
 * Schema migration that adds a required boolean IsLicenceAccepted column to
 * AccessControl.UserView, and drops it again on rollback.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class LicenseAgreementToUserView : DbMigration
    {
        public override void Up()
        {
            // Rows that already exist are set to false.
            AddColumn("AccessControl.UserView", "IsLicenceAccepted", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "IsLicenceAccepted");
        }
    }
}
