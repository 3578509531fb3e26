/*
 * Says whether an access-control entry names a user or a role.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    internal enum AclType
    {
        UserName,
        Role
    }
}
