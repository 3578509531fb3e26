/*
 * Migration that adds IsMandatoryReasonCodeForDiscrepancy to Stock.SettingsView as a non-null
 * flag. Existing rows are filled with true, so the setting starts switched on, and Down removes
 * it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SettingsView_MandatoryReasonCodeForDiscrepancy : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "IsMandatoryReasonCodeForDiscrepancy", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "IsMandatoryReasonCodeForDiscrepancy");
        }
    }
}
