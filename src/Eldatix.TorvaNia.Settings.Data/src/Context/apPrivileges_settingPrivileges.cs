/*
 * Adds three required boolean privilege columns to Settings.AdminPortalPrivileges and removes them
 * again on downgrade.
 */
namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class apPrivileges_settingPrivileges : DbMigration
    {
        public override void Up()
        {
            // The true default lets existing rows take a non-null column and grants the new rights
            // to every existing entry.
            AddColumn("Settings.AdminPortalPrivileges", "CanRunTasks", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessEventLog", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessDashboard", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            // Columns are dropped in reverse order of creation.
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessDashboard");
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessEventLog");
            DropColumn("Settings.AdminPortalPrivileges", "CanRunTasks");
        }
    }
}
