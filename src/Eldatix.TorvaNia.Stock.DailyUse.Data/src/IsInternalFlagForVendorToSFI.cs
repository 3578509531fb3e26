/*
 * Adds a required IsInternal flag to Stock.VendorSettings, and its false default fills existing
 * rows; Down drops the column again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class IsInternalFlagForVendorToSFI : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.VendorSettings", "IsInternal", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.VendorSettings", "IsInternal");
        }
    }
}
