/*
 * How a user signs in: password, Coges key, card, service user or fingerprint.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    public enum AuthenticationMethod
    {
        None,
        UserNameAndPassword,
        CogesKey,
        Card,
        ServiceUser,
        Fingerprint
    }
}
