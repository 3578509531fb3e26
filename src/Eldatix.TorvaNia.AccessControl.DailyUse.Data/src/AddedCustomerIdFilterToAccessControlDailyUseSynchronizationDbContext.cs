/*
 * Both Up and Down are empty, so applying or reverting this migration runs no schema operations
 * against the database.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddedCustomerIdFilterToAccessControlDailyUseSynchronizationDbContext : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
