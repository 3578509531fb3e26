/*
 * Deletes all rows from the shop floor privileges and entity permission tables; Down restores
 * nothing.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class PermissionsClear : DbMigration
    {
        public override void Up()
        {
            // Neither delete has a filter, so the rows of every customer are removed.
            this.Sql(@"
                delete from Stock.ShopFloorPrivileges;
                delete from Stock.EntityPermission;
            ");
        }
        
        public override void Down()
        {
        }
    }
}
