/*
 * Widens VendorSettings.VendorId from 50 to 100 characters and keeps it required; Down narrows it
 * back.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class VendorIdInSettingsFix : DbMigration
    {
        public override void Up()
        {
            this.AlterColumn("Stock.VendorSettings", "VendorId", c => c.String(nullable: false, maxLength: 100));
        }
        
        public override void Down()
        {
            // Narrowing fails if any stored VendorId is longer than 50 characters.
            this.AlterColumn("Stock.VendorSettings", "VendorId", c => c.String(nullable: false, maxLength: 50));
        }
    }
}
