/*
 * Widens the required Number column of AccessControl.DailyUseUserKey from 30 to 100 characters,
 * and Down narrows it back.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class DailyUseUserKey_NumberMaxLength : DbMigration
    {
        public override void Up()
        {
            AlterColumn("AccessControl.DailyUseUserKey", "Number", c => c.String(nullable: false, maxLength: 100));
        }
        
        public override void Down()
        {
            // This step fails if any stored Number is longer than 30 characters, for example a
            // 45-character key.
            AlterColumn("AccessControl.DailyUseUserKey", "Number", c => c.String(nullable: false, maxLength: 30));
        }
    }
}
