/*
 * Schema migration that adds a required integer State column to
 * AccessControl.CustomerSettingsView; Down removes it again.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    
    public partial class customer_state : DbMigration
    {
        public override void Up()
        {
            // Rows present when this runs receive the value 2.
            AddColumn("AccessControl.CustomerSettingsView", "State", c => c.Int(nullable: false, defaultValue: 2));
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.CustomerSettingsView", "State");
        }
    }
}
