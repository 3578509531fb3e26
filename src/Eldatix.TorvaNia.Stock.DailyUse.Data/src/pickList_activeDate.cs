/*
 * Schema migration that adds an over-pick permission and an optional expiry date to pick lists. It
 * switches over-picking on for every pick list that already exists.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class pickList_activeDate : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.PickList", "AllowPickMoreThanRequested", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.PickList", "ActiveTillDate", c => c.DateTimeOffset(nullable: true, precision: 7));
            // Runs after the AddColumn, so existing rows first get the default false and are then
            // set to true. Pick lists inserted later still default to false.
            Sql($"UPDATE [Stock].[PickList] SET [AllowPickMoreThanRequested] = 1");
        }
        
        public override void Down()
        {
            // Drops the columns in reverse order of Up.
            DropColumn("Stock.PickList", "ActiveTillDate");
            DropColumn("Stock.PickList", "AllowPickMoreThanRequested");
        }
    }
}
