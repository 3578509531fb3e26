/*
 * Kind of user. Standard is 0 and the default, and Service follows.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    public enum UserType
    {
        Standard = 0,
        Service
    }
}
