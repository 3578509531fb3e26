/*
 * Outcome of a password check, separating a temporary-password match from a normal match.
 */
namespace Eldatix.TorvaNia.IdentityServer.Models.Lookups
{
    public enum PasswordMatchingType
    {
        Matching,
        NotMatching,
        MatchingTemporary,
    }
}
