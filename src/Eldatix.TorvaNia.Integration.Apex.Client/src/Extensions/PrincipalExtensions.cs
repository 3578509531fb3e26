/*
 * Reads the client id and secret from a principal's claims, matching claim types
 * case-insensitively by lowercasing them.
 */
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Extensions
{
    internal static class PrincipalExtensions
    {
        public static string GetApexClientId(this IPrincipal principal)
        {
            // Returns null when no claim matches; SingleOrDefault throws if two claims of that
            // type are present.
            return (principal as ClaimsPrincipal).Claims.SingleOrDefault(x => x.Type.ToLower() == "apex_client_id")?.Value;
        }

        public static string GetApexClientSecret(this IPrincipal principal)
        {
            return (principal as ClaimsPrincipal).Claims.SingleOrDefault(x => x.Type.ToLower() == "apex_client_secret")?.Value;
        }
    }
}
