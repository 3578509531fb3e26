/*
 * Adds a non-nullable integer Method column to AccessControl.OneTimeCredential, with existing rows
 * set to 0 through the default, and drops it on rollback.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    
    public partial class OneTimeCredentialUpdated : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.OneTimeCredential", "Method", c => c.Int(nullable: false, defaultValue: 0));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.OneTimeCredential", "Method");
        }
    }
}
