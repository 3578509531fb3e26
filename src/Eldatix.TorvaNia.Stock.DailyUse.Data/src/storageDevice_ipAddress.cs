/*
 * Adds an IPAddress string column of at most 30 characters to Stock.StorageDevice, nullable since
 * no flag is given; rollback drops it.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class storageDevice_ipAddress : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "IPAddress", c => c.String(maxLength: 30));
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "IPAddress");
        }
    }
}
