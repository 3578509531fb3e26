/*
 * Entity Framework migration adding two password-tracking columns to AccessControl.UserView; Down
 * drops them in reverse order.
 */
using System;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public partial class user_resetPassword : DbMigration
    {
        public override void Up()
        {
            // The default of false fills existing rows, so the NOT NULL column can be added to a
            // populated table.
            AddColumn("AccessControl.UserView", "ResetPasswordDuringNextLogin", c => c.Boolean(nullable: false, defaultValue: false));
            // Nullable, so existing rows start with null here.
            AddColumn("AccessControl.UserView", "LastPasswordChangedOn", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "LastPasswordChangedOn");
            DropColumn("AccessControl.UserView", "ResetPasswordDuringNextLogin");
        }
    }
}
