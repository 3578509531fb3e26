/*
 * Adds a required Boolean HasERPAccess column to AccessControl.UserGroupView, and Down drops it
 * again.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class UserGroupHasERPAccessAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.UserGroupView", "HasERPAccess", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            // Reverses Up exactly, so any stored flag values are lost on rollback.
            DropColumn("AccessControl.UserGroupView", "HasERPAccess");
        }
    }
}
