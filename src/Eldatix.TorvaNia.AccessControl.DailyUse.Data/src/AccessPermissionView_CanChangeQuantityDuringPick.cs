/*
 * Entity Framework migration that adds a required boolean CanChangeQuantityDuringPick column to
 * AccessControl.AccessPermissionView on Up and drops that same column on Down.
 */
using System;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public partial class AccessPermissionView_CanChangeQuantityDuringPick : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.AccessPermissionView", "CanChangeQuantityDuringPick", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.AccessPermissionView", "CanChangeQuantityDuringPick");
        }
    }
}
