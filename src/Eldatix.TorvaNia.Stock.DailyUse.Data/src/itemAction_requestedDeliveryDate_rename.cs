/*
 * Renames the TargetDeliveryDate column of Stock.ItemAction to RequestedDeliveryDate, and Down
 * renames it back.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class itemAction_requestedDeliveryDate_rename : DbMigration
    {
        public override void Up()
        {
            // A rename keeps the existing dates, whereas a drop followed by an add would lose
            // them.
            RenameColumn("Stock.ItemAction", "TargetDeliveryDate", "RequestedDeliveryDate");
        }
        
        public override void Down()
        {
            RenameColumn("Stock.ItemAction", "RequestedDeliveryDate", "TargetDeliveryDate");
        }
    }
}
