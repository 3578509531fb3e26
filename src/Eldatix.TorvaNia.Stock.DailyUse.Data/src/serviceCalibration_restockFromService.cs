using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class serviceCalibration_restockFromService : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ServiceCalibration", "RestockFromServiceAs", c => c.Int(nullable: false, defaultValue: (int)Eldatix.TorvaNia.Stock.Lookups.RestockFromService.Calibrated));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ServiceCalibration", "RestockFromServiceAs");
        }
    }
}
