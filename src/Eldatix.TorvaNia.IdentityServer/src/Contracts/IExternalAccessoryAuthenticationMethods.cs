/*
 * Reports whether Coges-key and fingerprint sign-in are available for a customer's accessories.
 */
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IExternalAccessoryAuthenticationMethods
    {
        bool IsCogesAvailable { get; }
        bool IsFingerprintAvailable { get; }
    }
}
