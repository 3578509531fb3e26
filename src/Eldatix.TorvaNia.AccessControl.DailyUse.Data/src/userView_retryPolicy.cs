/*
 * Schema migration that adds four columns to AccessControl.UserView in Up and drops the same four
 * in Down, in reverse order.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class userView_retryPolicy : DbMigration
    {
        public override void Up()
        {
            // IsLocked and InvalidLoginAttempts are required, so existing rows are filled with
            // false and 0.
            AddColumn("AccessControl.UserView", "IsLocked", c => c.Boolean(nullable: false, defaultValue: false));
            // Both DateTimeOffset columns use precision 7 and get neither a default nor nullable:
            // false.
            AddColumn("AccessControl.UserView", "LockedUntil", c => c.DateTimeOffset(precision: 7));
            AddColumn("AccessControl.UserView", "InvalidLoginAttempts", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("AccessControl.UserView", "LastLoginAttempt", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "LastLoginAttempt");
            DropColumn("AccessControl.UserView", "InvalidLoginAttempts");
            DropColumn("AccessControl.UserView", "LockedUntil");
            DropColumn("AccessControl.UserView", "IsLocked");
        }
    }
}
