// Stand-in for System.IdentityModel.Tokens.Jwt 4.x (not the real library): the 4.x name of the claim
// type map that token handlers use for incoming claims, kept on the served handler's map.
namespace System.IdentityModel.Tokens
{
    using System.Collections.Generic;

    public class JwtSecurityTokenHandler
    {
        public static IDictionary<string, string> InboundClaimTypeMap
        {
            get => Jwt.JwtSecurityTokenHandler.DefaultInboundClaimTypeMap;
            set => Jwt.JwtSecurityTokenHandler.DefaultInboundClaimTypeMap = value;
        }
    }
}
