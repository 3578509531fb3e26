/*
 * Adds a HasLoanTime flag to items, false by default, then sets it on each item that has a
 * MaxAllowedLoanTime.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Item_HasLoanTime : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "HasLoanTime", c => c.Boolean(nullable: false, defaultValue: false));
            // Needs the column added above; each changed row also gets Version + 1 and a migration
            // audit stamp.
            Sql("UPDATE [Stock].[Item] SET [HasLoanTime] = 1, [LastModified] = GETUTCDATE(), [ModifiedBy] = 'migration', [Version] = [Version] + 1 WHERE [MaxAllowedLoanTime] IS NOT NULL");
        }
        
        public override void Down()
        {
            DropColumn("Stock.Item", "HasLoanTime");
        }
    }
}
