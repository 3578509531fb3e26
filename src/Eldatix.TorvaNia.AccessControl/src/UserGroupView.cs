using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// The daily-use copy of a user group (table AccessControl.UserGroupView).
    /// </summary>
    public class UserGroupView : Entity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool HasAdminPortalAccess { get; set; }

        public bool HasAdministratorAccess { get; set; }

        public bool HasShopFloorInterfaceAccess { get; set; }

        public string AccessPermissionsId { get; set; }

        public int? InternalAccessPermissionId { get; set; }
    }
}
