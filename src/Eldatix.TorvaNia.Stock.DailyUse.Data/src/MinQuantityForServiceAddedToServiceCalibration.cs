/*
 * Migration that adds a nullable integer column, MinQuantityForService, to
 * Stock.ServiceCalibration. Existing rows get NULL, and Down drops the column together with its
 * data.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class MinQuantityForServiceAddedToServiceCalibration : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ServiceCalibration", "MinQuantityForService", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("Stock.ServiceCalibration", "MinQuantityForService");
        }
    }
}
