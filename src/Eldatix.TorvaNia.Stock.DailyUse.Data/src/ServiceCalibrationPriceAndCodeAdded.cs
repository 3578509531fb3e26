namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ServiceCalibrationPriceAndCodeAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ServiceCalibration", "Price", c => c.Decimal(precision: 18, scale: 2));
            AddColumn("Stock.ServiceCalibration", "Code", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ServiceCalibration", "Code");
            DropColumn("Stock.ServiceCalibration", "Price");
        }
    }
}
