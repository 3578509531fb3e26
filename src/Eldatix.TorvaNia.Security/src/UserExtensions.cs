/*
 * Extension methods that read claims from an IPrincipal and that replace one claim type on the
 * current thread's principal. Most readers return null, or "system" for the user name, when the
 * principal is not a ClaimsPrincipal or lacks the claim. GetBrandIds and GetCustomerId instead
 * throw SecurityException. Each Ensure method copies the principal's identity, swaps the claim,
 * and builds a new ClaimsPrincipal with the copy first and the other identities after it. It then
 * assigns that to Thread.CurrentPrincipal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Claims;
using System.Security.Principal;

namespace Eldatix.TorvaNia.Security
{
    public static class UserExtensions
    {
        /// <summary>
        /// Fallback returned by GetUserName when no name is found.
        /// </summary>
        private const string System = "system";

        /// <summary>
        /// Collects every brand_id claim as an int, keeping duplicates and order. A non-numeric
        /// value throws FormatException from int.Parse, and having no brand claims throws
        /// SecurityException.
        /// </summary>
        public static List<int> GetBrandIds(this IPrincipal principal)
        {
            var ret = new List<int>();

            // The generic branch reads only that identity's claims; the ClaimsPrincipal branch
            // reads the claims of all its identities.
            if (principal is GenericPrincipal && principal.Identity is GenericIdentity genericIdentity)
            {
                ret.AddRange(genericIdentity.Claims.Where(x => x.Type == Claims.BrandId).Select(x => int.Parse(x.Value)));
            }
            else if (principal is ClaimsPrincipal claimsPrincipal)
            {
                ret.AddRange(claimsPrincipal.Claims.Where(x => x.Type == Claims.BrandId).Select(x => int.Parse(x.Value)));
            }

            if (!ret.Any())
            {
                throw new SecurityException("Missing brand id token");
            }

            return ret;
        }

        /// <summary>
        /// Uses the first cust_id claim. It returns false with customerId 0 when the principal is
        /// null or of another type, the claim is absent, or its value is not an int.
        /// </summary>
        public static bool TryGetCustomerId(this IPrincipal principal, out int customerId)
        {
            customerId = 0;

            Claim claim = null;
            if (principal is GenericPrincipal && principal.Identity is GenericIdentity)
            {
                claim = (principal.Identity as GenericIdentity).FindFirst(x => x.Type == Claims.CustomerId);
            }
            else if (principal is ClaimsPrincipal)
            {
                claim = (principal as ClaimsPrincipal).FindFirst(x => x.Type == Claims.CustomerId);
            }

            return claim != null && int.TryParse(claim.Value, out customerId);
        }

        public static int GetCustomerId(this IPrincipal principal)
        {
            if (principal.TryGetCustomerId(out var customerId))
            {
                return customerId;
            }

            throw new SecurityException("Missing or invalid customer id token");
        }

        public static string GetLocale(this IPrincipal principal)
        {
            if (!(principal is ClaimsPrincipal claimsPrincipal))
            {
                return null;
            }

            // The claim type is lowercased before comparing, so "Locale" also matches.
            // SingleOrDefault throws InvalidOperationException if two locale claims exist.
            return (from claim in claimsPrincipal.Claims where claim.Type.ToLower() == Claims.Locale select claim.Value).SingleOrDefault();
        }

        public static string GetLoginMethod(this IPrincipal principal)
        {
            if (!(principal is ClaimsPrincipal claimsPrincipal))
            {
                return null;
            }

            return (from claim in claimsPrincipal.Claims where claim.Type.ToLower() == Claims.LoginMethod select claim.Value).SingleOrDefault();
        }

        public static string GetCustomerShortName(this IPrincipal principal)
        {
            if (!(principal is ClaimsPrincipal claimsPrincipal))
            {
                return null;
            }

            // Unlike GetLocale, the claim type must match exactly.
            return (from claim in claimsPrincipal.Claims where claim.Type == Claims.CustomerShortName select claim.Value).SingleOrDefault();
        }

        public static string GetUserId(this IPrincipal principal)
        {
            if (!(principal is ClaimsPrincipal claimsPrincipal))
            {
                return null;
            }

            return (from claim in claimsPrincipal.Claims where claim.Type == Claims.UserId select claim.Value).SingleOrDefault();
        }

        public static string GetUserName(this IPrincipal principal)
        {
            var claimsPrincipal = principal as ClaimsPrincipal;
            // This lookup runs before Identity.Name is checked, so two "name" claims throw even
            // when Identity.Name is set.
            var nameClaim = claimsPrincipal?.Claims?.SingleOrDefault(x => x.Type == Claims.UserName)?.Value;
            // A non-empty Identity.Name wins. Otherwise the "name" claim is used, and when that is
            // empty too, "system". A null principal gives "system".
            if (string.IsNullOrEmpty(principal?.Identity.Name) == false)
            {
                return principal.Identity.Name;
            }

            return string.IsNullOrEmpty(nameClaim)
                ? System
                : nameClaim;
        }

        public static string GetUserFullName(this IPrincipal principal)
        {
            Claim claim = null;
            {
                var claimsPrincipal = principal as ClaimsPrincipal;
                if (claimsPrincipal != null)
                {
                    // Takes the first full_name claim across all identities, so duplicates do not
                    // throw here.
                    claim = claimsPrincipal.Claims.FirstOrDefault(x => x.Type == Claims.FullName);
                }
            }

            return claim?.Value;
        }

        public static string GetRole(this IPrincipal principal)
        {
            // The short "role" claim type is tried before the ClaimTypes.Role URI.
            string role = (principal as ClaimsPrincipal)?.FindFirst("role")?.Value ??
                          (principal as ClaimsPrincipal)?.FindFirst(ClaimTypes.Role)?.Value; ;

            // An empty role value is reported as null.
            if (!string.IsNullOrEmpty(role))
            {
                return role;
            }

            return null;
        }

        public static string GetToken(this IPrincipal principal)
        {
            // Returns the first "token" claim value, or null when there is none.
            return (principal as ClaimsPrincipal).FindFirst(x => x.Type == "token")?.Value;
        }

        public static string GetClientId(this IPrincipal principal)
        {
            if (!(principal is ClaimsPrincipal claimsPrincipal))
            {
                return null;
            }

            // Matched after lowercasing, as in GetLocale.
            return (from claim in claimsPrincipal.Claims where claim.Type.ToLower() == Claims.ClientId select claim.Value).SingleOrDefault();
        }

        public static void EnsureCustomerIdClaimForService(this IPrincipal principal, int customerId)
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // Copying the identity leaves the original principal's claims untouched. Nothing
                // happens when the identity is not a ClaimsIdentity.
                var updatedClaimsIdentity = new ClaimsIdentity(claimsIdentity);
                if (updatedClaimsIdentity.HasClaim(x => x.Type == Claims.CustomerId))
                {
                    // Only the first cust_id claim is removed, so any duplicates stay beside the
                    // new one.
                    updatedClaimsIdentity.RemoveClaim(updatedClaimsIdentity.FindFirst(x => x.Type == Claims.CustomerId));
                }

                updatedClaimsIdentity.AddClaim(new Claim(Claims.CustomerId, customerId.ToString()));

                // The copy goes first, and the old primary identity is excluded from the rest, so
                // it does not appear again with the stale claim.
                var claimsPrincipal = new ClaimsPrincipal(updatedClaimsIdentity);
                claimsPrincipal.AddIdentities((principal as ClaimsPrincipal)?.Identities.Except(new[] { claimsIdentity }) ?? Enumerable.Empty<ClaimsIdentity>());
                // The new principal is set on the current thread even when the passed principal
                // was not the current one.
                global::System.Threading.Thread.CurrentPrincipal = claimsPrincipal;
            }
        }

        public static void EnsureCustomerShortNameClaimForService(this IPrincipal principal, string customerShortName)
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                var updatedClaimsIdentity = new ClaimsIdentity(claimsIdentity);
                if (updatedClaimsIdentity.HasClaim(x => x.Type == Claims.CustomerShortName))
                {
                    updatedClaimsIdentity.RemoveClaim(updatedClaimsIdentity.FindFirst(x => x.Type == Claims.CustomerShortName));
                }

                // A null customerShortName throws ArgumentNullException from the Claim constructor
                // before anything is assigned.
                updatedClaimsIdentity.AddClaim(new Claim(Claims.CustomerShortName, customerShortName));

                var claimsPrincipal = new ClaimsPrincipal(updatedClaimsIdentity);
                claimsPrincipal.AddIdentities((principal as ClaimsPrincipal)?.Identities.Except(new[] { claimsIdentity }) ?? Enumerable.Empty<ClaimsIdentity>());
                global::System.Threading.Thread.CurrentPrincipal = claimsPrincipal;
            }
        }

        public static void EnsureLocaleClaimForService(this IPrincipal principal, string locale)
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                var updatedClaimsIdentity = new ClaimsIdentity(claimsIdentity);
                if (updatedClaimsIdentity.HasClaim(x => x.Type == Claims.Locale))
                {
                    updatedClaimsIdentity.RemoveClaim(updatedClaimsIdentity.FindFirst(x => x.Type == Claims.Locale));
                }

                updatedClaimsIdentity.AddClaim(new Claim(Claims.Locale, locale));

                var claimsPrincipal = new ClaimsPrincipal(updatedClaimsIdentity);
                claimsPrincipal.AddIdentities((principal as ClaimsPrincipal)?.Identities.Except(new[] { claimsIdentity }) ?? Enumerable.Empty<ClaimsIdentity>());
                global::System.Threading.Thread.CurrentPrincipal = claimsPrincipal;
            }
        }

        public static void EnsureBrandIdsForService(this IPrincipal principal, IReadOnlyCollection<int> brandIds)
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                var updatedClaimsIdentity = new ClaimsIdentity(claimsIdentity);

                // ToArray takes a snapshot so claims can be removed inside the loop. Every
                // brand_id claim is removed, not only the first.
                foreach(var claim in updatedClaimsIdentity.Claims.ToArray().Where(x => x.Type == Claims.BrandId))
                {
                    updatedClaimsIdentity.RemoveClaim(claim);
                }

                // Adds one claim per id. An empty collection leaves no brand claims, so a later
                // GetBrandIds throws.
                foreach(var brandId in brandIds)
                {
                    updatedClaimsIdentity.AddClaim(new Claim(Claims.BrandId, brandId.ToString()));
                }

                var claimsPrincipal = new ClaimsPrincipal(updatedClaimsIdentity);
                claimsPrincipal.AddIdentities((principal as ClaimsPrincipal)?.Identities.Except(new[] { claimsIdentity }) ?? Enumerable.Empty<ClaimsIdentity>());
                global::System.Threading.Thread.CurrentPrincipal = claimsPrincipal;
            }
        }

        public static void EnsureUserNameForService(this IPrincipal principal, string userName)
        {
            // Unlike the other Ensure methods, a null principal is tolerated here and nothing
            // happens.
            if (principal?.Identity is ClaimsIdentity claimsIdentity)
            {
                var updatedClaimsIdentity = new ClaimsIdentity(claimsIdentity);
                if (updatedClaimsIdentity.HasClaim(x => x.Type == Claims.UserName))
                {
                    updatedClaimsIdentity.RemoveClaim(updatedClaimsIdentity.FindFirst(x => x.Type == Claims.UserName));
                }

                // A blank userName only removes the claim, so GetUserName then falls back to
                // Identity.Name or "system".
                if (!string.IsNullOrWhiteSpace(userName))
                {
                    updatedClaimsIdentity.AddClaim(new Claim(Claims.UserName, userName));
                }

                var claimsPrincipal = new ClaimsPrincipal(updatedClaimsIdentity);
                claimsPrincipal.AddIdentities((principal as ClaimsPrincipal)?.Identities.Except(new[] { claimsIdentity }) ?? Enumerable.Empty<ClaimsIdentity>());
                global::System.Threading.Thread.CurrentPrincipal = claimsPrincipal;
            }
        }
    }
}
