// Stand-in for System.IdentityModel.Tokens.Jwt 4.x (not the real library): the claim type map
// that token handlers use for incoming claims.
namespace System.IdentityModel.Tokens
{
    using System.Collections.Generic;

    public class JwtSecurityTokenHandler
    {
        public static IDictionary<string, string> InboundClaimTypeMap { get; set; } = new Dictionary<string, string>
        {
            ["name"] = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
            ["role"] = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
            ["sub"] = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier",
            ["email"] = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress",
        };
    }
}
