/*
 * Captures the user name and role of a principal, either read from an existing principal or built
 * into a new claims principal from a given name and role. The parameterless constructor reads
 * Thread.CurrentPrincipal, so its result depends on the thread it runs on.
 */
using Eldatix.TorvaNia.Security;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public sealed class AuthenticationInfo
    {
        public AuthenticationInfo() : this(Thread.CurrentPrincipal)
        {
        }

        public AuthenticationInfo(IPrincipal principal)
        {
            Principal = principal;
            UserName = principal.GetUserName();
            Role = principal.GetRole();
        }

        public AuthenticationInfo(string userName, string role)
        {
            UserName = userName;
            Role = role;

            // Builds an identity with exactly one Name claim and one Role claim, so Principal
            // agrees with UserName and Role.
            Principal = new ClaimsPrincipal
            (
                new ClaimsIdentity
                (
                    new[]
                    {
                        new Claim(ClaimTypes.Name, userName),
                        new Claim(ClaimTypes.Role, role)
                    }
                )
            );
        }

        public IPrincipal Principal { get; }

        public string UserName { get; }

        public string Role { get; }

        /// <summary>
        /// The only settable member; principal, user name and role are fixed once constructed.
        /// </summary>
        public string DeviceId { get; set; }
    }
}
