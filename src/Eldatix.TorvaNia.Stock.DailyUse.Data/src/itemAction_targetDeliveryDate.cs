/*
 * Adds a nullable DateTimeOffset column named TargetDeliveryDate to Stock.ItemAction and removes
 * it on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class itemAction_targetDeliveryDate : DbMigration
    {
        public override void Up()
        {
            // The column is nullable, so existing rows get NULL, and precision 7 keeps fractional
            // seconds down to 100 ns.
            AddColumn("Stock.ItemAction", "TargetDeliveryDate", c => c.DateTimeOffset(nullable: true, precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemAction", "TargetDeliveryDate");
        }
    }
}
