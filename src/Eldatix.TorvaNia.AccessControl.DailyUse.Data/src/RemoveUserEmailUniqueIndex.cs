/*
 * Drops index UQ_User_Email from AccessControl.UserView. Down is empty, so a rollback leaves the
 * index absent.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class RemoveUserEmailUniqueIndex : DbMigration
    {
        public override void Up()
        {
            DropIndex("AccessControl.UserView", "UQ_User_Email");
        }
        
        public override void Down()
        {
        }
    }
}
