using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    internal static class ClaimListExtensions
    {
        /// <summary>
        /// Adds the claim unless its value is empty or a claim of that type is already there;
        /// returns the list, so calls can be chained.
        /// </summary>
        public static List<Claim> TryAdd(this List<Claim> claims, string type, string value)
        {
            if (!string.IsNullOrEmpty(value) && !claims.Any(x => x.Type == type))
            {
                claims.Add(new Claim(type, value));
            }

            return claims;
        }
    }
}
