/*
 * Adds an opening address of up to 50 characters and integer tray width and height to
 * Stock.StorageDevice; Down drops the three columns in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StorageDevice_TraysOpenings : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "OpeningAddress", c => c.String(maxLength: 50));
            // Unlike OpeningAddress, both tray sizes are non-nullable integers.
            AddColumn("Stock.StorageDevice", "TrayWidth", c => c.Int(nullable: false));
            AddColumn("Stock.StorageDevice", "TrayHeight", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "TrayHeight");
            DropColumn("Stock.StorageDevice", "TrayWidth");
            DropColumn("Stock.StorageDevice", "OpeningAddress");
        }
    }
}
