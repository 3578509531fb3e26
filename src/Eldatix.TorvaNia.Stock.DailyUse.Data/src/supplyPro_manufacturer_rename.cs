/*
 * Migration that changes the Manufacturer value 'SupplyPro' to 'GenericDrawer' on every matching
 * storage device.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class supplyPro_manufacturer_rename : DbMigration
    {
        public override void Up()
        {
            Sql("UPDATE [Stock].[StorageDevice] SET [Manufacturer] = 'GenericDrawer' WHERE [Manufacturer] = 'SupplyPro'");
        }
        
        /// <summary>
        /// Down is empty, so a rollback leaves the renamed rows as 'GenericDrawer'.
        /// </summary>
        public override void Down()
        {
        }
    }
}
