/*
 * Adds a lead time to each Stock.ServiceCalibration row as two non-nullable integer columns, a
 * value and its units, and removes both again on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class LeadTimeForItemServiceCalibrationAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ServiceCalibration", "LeadTimeValue", c => c.Int(nullable: false));
            AddColumn("Stock.ServiceCalibration", "LeadTimeUnits", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            // Drops the columns in the reverse of the order Up added them.
            DropColumn("Stock.ServiceCalibration", "LeadTimeUnits");
            DropColumn("Stock.ServiceCalibration", "LeadTimeValue");
        }
    }
}
