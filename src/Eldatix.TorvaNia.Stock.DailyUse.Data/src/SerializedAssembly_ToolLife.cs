/*
 * Adds nullable integer tool-life columns to serialized item instances, daily-use serialized item
 * instances and service calibrations, and drops them again on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class SerializedAssembly_ToolLife : DbMigration
    {
        public override void Up()
        {
            // Each new column allows NULL, so existing rows need no default and simply hold NULL.
            AddColumn("Stock.SerializedItemInstance", "ToolLifeConsumed", c => c.Int());
            AddColumn("Stock.ServiceCalibration", "ToolLifeValue", c => c.Int());
            AddColumn("Stock.ServiceCalibration", "ToolLifeUnit", c => c.Int());
            AddColumn("Stock.DailyUseSerializedItemInstance", "ToolLifeConsumed", c => c.Int());
        }
        
        /// <summary>
        /// Drops the columns in the reverse of the order Up added them.
        /// </summary>
        public override void Down()
        {
            DropColumn("Stock.DailyUseSerializedItemInstance", "ToolLifeConsumed");
            DropColumn("Stock.ServiceCalibration", "ToolLifeUnit");
            DropColumn("Stock.ServiceCalibration", "ToolLifeValue");
            DropColumn("Stock.SerializedItemInstance", "ToolLifeConsumed");
        }
    }
}
