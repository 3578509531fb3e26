/*
 * Adds an optional SerialNumber column of up to 50 characters to Stock.StorageDevice, which stays
 * null for existing rows; Down drops it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class StorageDevice_SerialNo : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "SerialNumber", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "SerialNumber");
        }
    }
}
