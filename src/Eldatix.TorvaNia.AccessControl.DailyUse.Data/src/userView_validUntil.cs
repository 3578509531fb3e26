/*
 * Adds a nullable ValidUntil timestamp to AccessControl.UserView. Existing users get null, and
 * Down removes the column together with its values.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class userView_validUntil : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.UserView", "ValidUntil", c => c.DateTimeOffset(nullable: true, precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "ValidUntil");
        }
    }
}
