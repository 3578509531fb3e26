/*
 * Grants CanPickPhaseInItems to the permission sets used by administrators; Down is empty.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class accessPermission_update : DbMigration
    {
        public override void Up()
        {
            // This sets the flag where the row's Id is used by a non-deleted group with
            // administrator access, or by a user whose group has that access. The final AND limits
            // the update to rows still at 0.
            Sql(@"
                UPDATE [AccessControl].[AccessPermissionView]
                SET [CanPickPhaseInItems] = 1
                WHERE ([Id] IN (SELECT [AccessPermissionsId] FROM [AccessControl].[UserGroupView] WHERE [IsDeleted] = 0 AND [HasAdministratorAccess] = 1) OR 
	                   [Id] IN (SELECT u.[AccessPermissionsId] FROM [AccessControl].[UserView] u JOIN [AccessControl].[UserGroupView] ug ON ug.[InternalId] = u.[InternalUserGroupId] AND ug.[HasAdministratorAccess] = 1))
		              AND [CanPickPhaseInItems] = 0");
        }
        
        public override void Down()
        {
        }
    }
}
