/*
 * Replaces the UQ_User_Name index on AccessControl.UserView with one over CustomerId and Name.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class UserNameUniqueIndexChangedPerCustomer : DbMigration
    {
        public override void Up()
        {
            // The old index must be dropped first, because the new one reuses the same name.
            DropIndex("AccessControl.UserView", "UQ_User_Name");
            this.CreateEntityUniqueIndex("UQ_User_Name", "AccessControl", "UserView", new string[] { "CustomerId", "Name" }, true);
        }
        
        public override void Down()
        {
        }
    }
}
