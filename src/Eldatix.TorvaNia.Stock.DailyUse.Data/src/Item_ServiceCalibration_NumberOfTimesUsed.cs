/*
 * Makes Stock.ServiceCalibration.NumberOfTimesUsed nullable, and makes it required again on
 * rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class Item_ServiceCalibration_NumberOfTimesUsed : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ServiceCalibration", "NumberOfTimesUsed", c => c.Int());
        }
        
        public override void Down()
        {
            // Any rows that hold NULL by then need a value before this rollback can make the
            // column required again.
            AlterColumn("Stock.ServiceCalibration", "NumberOfTimesUsed", c => c.Int(nullable: false));
        }
    }
}
