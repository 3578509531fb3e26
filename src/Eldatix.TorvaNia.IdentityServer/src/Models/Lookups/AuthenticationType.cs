/*
 * Device sign-in modes. Values start at 1, so default 0 matches no member.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    public enum AuthenticationType
    {
        UsernamePassword = 1,
        CardOrCoges = 2,
        ExternalProvider = 3
    }
}
