/*
 * Entity Framework migration adding a required boolean CanCancelPick column to
 * AccessControl.AccessPermissionView; Down drops the column again.
 */
using System;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public partial class accessDailyUseData_canCancelPick : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.AccessPermissionView", "CanCancelPick", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanCancelPick");
        }
    }
}
