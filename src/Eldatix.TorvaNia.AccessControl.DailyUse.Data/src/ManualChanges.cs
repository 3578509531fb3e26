/*
 * Adds three unique indexes to views in the AccessControl schema through the
 * CreateEntityUniqueIndex extension: user names, user emails within a customer, and group names
 * within a customer.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;
    
    public partial class ManualChanges : DbMigration
    {
        public override void Up()
        {
            // User
            // -------------------------------------------------------------------------------------------------------
            this.CreateEntityUniqueIndex("UQ_User_Name", "AccessControl", nameof(UserView), new[] { nameof(UserView.Name) }, true);
            // Email uniqueness is scoped by CustomerId, so one email may exist under two
            // customers, whereas the name index above covers the Name column alone.
            this.CreateEntityUniqueIndex("UQ_User_Email", "AccessControl", nameof(UserView), new[] { nameof(UserView.CustomerId), nameof(UserView.Email) }, true);

            // UserGroup
            // -------------------------------------------------------------------------------------------------------
            this.CreateEntityUniqueIndex("UQ_UserGroup_Name", "AccessControl", nameof(UserGroupView), new[] { nameof(UserGroupView.CustomerId), nameof(UserGroupView.Name) }, true);
        }

        /// <summary>
        /// Down is empty, so migrating down past this step leaves all three indexes in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
