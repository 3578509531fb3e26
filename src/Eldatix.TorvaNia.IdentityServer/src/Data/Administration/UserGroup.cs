/*
 * A row of the AccessControl.UserGroup table: a customer's named user group with boolean access
 * flags and a deletion flag, mapped through the administration context.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    internal sealed class UserGroup
    {
        /// <summary>
        /// Internal user group id
        /// </summary>
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public string Name { get; set; }

        public bool HasERPAccess { get; set; }

        public bool HasExternalAccess { get; set; }

        public bool HasAdministratorAccess { get; set; }

        public bool HasAdminPortalAccess { get; set; }

        public bool IsDeleted { get; set; }
    }
}
