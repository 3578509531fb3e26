/*
 * Adds two required boolean columns to AccessControl.AccessPermissionView, both defaulting to
 * true, and removes them in the reverse order on rollback.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class accessPermissionView_forPickList : DbMigration
    {
        public override void Up()
        {
            // The true default gives every existing row a value, which the non-null column needs
            // when it is added.
            AddColumn("AccessControl.AccessPermissionView", "CanPickItems", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("AccessControl.AccessPermissionView", "CanPickFromPredefinedPickLists", c => c.Boolean(nullable: false, defaultValue: true));
        }

        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanPickFromPredefinedPickLists");
            DropColumn("AccessControl.AccessPermissionView", "CanPickItems");
        }
    }
}
