/*
 * Adds a CanUpdateSfiApplication privilege to Stock.ShopFloorPrivileges as a required flag, so
 * existing rows get false from its default; Down drops the column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class UpdateSFIPermissionAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.ShopFloorPrivileges", "CanUpdateSfiApplication", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ShopFloorPrivileges", "CanUpdateSfiApplication");
        }
    }
}
