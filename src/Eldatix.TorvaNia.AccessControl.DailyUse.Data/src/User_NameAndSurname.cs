/*
 * Adds UserName and UserSurname to AccessControl.UserView, then fills empty surnames from Name.
 * Down drops both columns in reverse order.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class User_NameAndSurname : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.UserView", "UserName", c => c.String(maxLength: 100));
            AddColumn("AccessControl.UserView", "UserSurname", c => c.String(nullable: false, maxLength: 100));
            // Runs after both AddColumn calls because it writes UserSurname. It touches only rows
            // that are still null or empty, and the 100-character substring matches the column
            // length.
            Sql("UPDATE [AccessControl].[UserView] SET [UserSurname] = SUBSTRING([Name], CHARINDEX('', [Name]) + 1, 100) WHERE [UserSurname] IS NULL OR [UserSurname] = ''");
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "UserSurname");
            DropColumn("AccessControl.UserView", "UserName");
        }
    }
}
