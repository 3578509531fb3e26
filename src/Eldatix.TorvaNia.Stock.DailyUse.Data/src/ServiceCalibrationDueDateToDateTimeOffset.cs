/*
 * Changes Stock.ServiceCalibration.DueDate from a plain date-time to a date-time with offset at
 * seven-digit precision, and reverts it on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ServiceCalibrationDueDateToDateTimeOffset : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ServiceCalibration", "DueDate", c => c.DateTimeOffset(nullable: false, precision: 7));
        }
        
        public override void Down()
        {
            // Reverting to DateTime leaves no place to keep each due date's offset.
            AlterColumn("Stock.ServiceCalibration", "DueDate", c => c.DateTime(nullable: false));
        }
    }
}
