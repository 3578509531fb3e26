namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    /// <summary>
    /// Alter the number lenth of DailyUseUserKey table since it is not possible to share the migration between two db contexts.
    /// </summary>
    public partial class DailyUseUserKey_NumberLength : DbMigration
    {
        public override void Up()
        {
            // Keep this at 100, the same as AccessControl.UserKey.Number, so a key number that
            // fits one table also fits the other.
            AlterColumn("AccessControl.DailyUseUserKey", "Number", c => c.String(nullable: false, unicode: false, maxLength: 100));
        }
        
        public override void Down()
        {
            AlterColumn("AccessControl.DailyUseUserKey", "Number", c => c.String(nullable: false, unicode: false, maxLength: 25));
        }
    }
}
