/*
 * Per-customer user group read from AccessControl.UserGroupView, carrying its access-permissions
 * id and flags for administrator and shop-floor access.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class UserGroupView
    {
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public string Name { get; set; }

        public string AccessPermissionsId { get; set; }

        public bool HasAdministratorAccess { get; set; }

        public bool HasShopFloorInterfaceAccess { get; set; }

        public bool IsDeleted { get; set; }
    }
}
