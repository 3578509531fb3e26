/*
 * Widens AccessControl.UserKey.Number, a required non-Unicode string, from 25 to 100 characters;
 * Down narrows it back to 25, which fails if any stored number is longer.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserKey_NumberLength : DbMigration
    {
        public override void Up()
        {
            AlterColumn("AccessControl.UserKey", "Number", c => c.String(nullable: false, unicode: false, maxLength: 100));
        }
        
        public override void Down()
        {
            AlterColumn("AccessControl.UserKey", "Number", c => c.String(nullable: false, unicode: false, maxLength: 25));
        }
    }
}
