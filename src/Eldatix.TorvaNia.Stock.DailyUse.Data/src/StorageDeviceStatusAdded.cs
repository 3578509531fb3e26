/*
 * Adds a required integer Status column to Stock.StorageDevice; the default value 2 fills existing
 * rows, and rollback drops the column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class StorageDeviceStatusAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "Status", c => c.Int(nullable: false, defaultValue: 2));
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "Status");
        }
    }
}
