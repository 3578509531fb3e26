/*
 * Adds a required boolean ShouldShowCategoryFilter column to the Stock.DeviceSettings table and
 * removes it again on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeviceSettings_ShowCategoryFilter : DbMigration
    {
        public override void Up()
        {
            // The default of false fills the new column on every existing row, which lets it be
            // non-nullable.
            AddColumn("Stock.DeviceSettings", "ShouldShowCategoryFilter", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceSettings", "ShouldShowCategoryFilter");
        }
    }
}
