// Stand-in for IdentityServer3.AccessTokenValidation (not the real library). A bearer JWT is checked
// against the authority's published signing keys (OpenID discovery document and its jwks), its issuer,
// lifetime and audience or scope; a valid token becomes the request's user, any other request stays anonymous.
namespace IdentityServer3.AccessTokenValidation
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.IdentityModel.Protocols;
    using Microsoft.IdentityModel.Protocols.OpenIdConnect;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.Owin;

    public class IdentityServerBearerTokenAuthenticationOptions
    {
        public string Authority { get; set; }

        public IEnumerable<string> RequiredScopes { get; set; }

        /// <summary>
        /// This stub ignores ClientId and ClientSecret and accepts only JWTs; the library uses them
        /// to validate reference tokens with the authority.
        /// </summary>
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public bool DelayLoadMetadata { get; set; }

        public string NameClaimType { get; set; }

        public string RoleClaimType { get; set; }
    }

    public class IdentityServerBearerTokenValidationMiddleware : OwinMiddleware
    {
        private readonly ConfigurationManager<OpenIdConnectConfiguration> _metadata;

        public IdentityServerBearerTokenValidationMiddleware(OwinMiddleware next, IdentityServerBearerTokenAuthenticationOptions options)
            : base(next)
        {
            Options = options;
            _metadata = new ConfigurationManager<OpenIdConnectConfiguration>(
                options.Authority.TrimEnd('/') + "/.well-known/openid-configuration",
                new OpenIdConnectConfigurationRetriever(),
                new HttpDocumentRetriever { RequireHttps = options.Authority.StartsWith("https:", StringComparison.OrdinalIgnoreCase) });
        }

        public IdentityServerBearerTokenAuthenticationOptions Options { get; }

        public override async Task Invoke(IOwinContext context)
        {
            var header = context.Request.Headers["Authorization"];
            ClaimsPrincipal principal = null;
            if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                principal = await ValidateAsync(header.Substring(7).Trim(), context.Request.CallCancelled).ConfigureAwait(false);
                if (principal != null)
                {
                    context.Request.User = principal;
                }
            }

            await Next.Invoke(context).ConfigureAwait(false);
        }

        private async Task<ClaimsPrincipal> ValidateAsync(string token, CancellationToken cancellationToken)
        {
            try
            {
                var metadata = await _metadata.GetConfigurationAsync(cancellationToken).ConfigureAwait(false);
                var parameters = new TokenValidationParameters
                {
                    ValidIssuer = metadata.Issuer,
                    IssuerSigningKeys = metadata.SigningKeys,
                    ValidateAudience = false,
                    NameClaimType = Options.NameClaimType ?? ClaimTypes.Name,
                    RoleClaimType = Options.RoleClaimType ?? ClaimTypes.Role,
                    AuthenticationType = "Bearer"
                };
                var principal = new JwtSecurityTokenHandler().ValidateToken(token, parameters, out var validated);

                // The token must name one of the required scopes, in its audience or in its scope claims.
                var required = Options.RequiredScopes?.ToArray() ?? new string[0];
                var granted = ((JwtSecurityToken)validated).Audiences
                    .Concat(principal.FindAll("scope").SelectMany(x => x.Value.Split(' ')));
                // A token that lacks a required scope leaves the request anonymous here; the
                // library answers such a request with 403.
                return required.Length == 0 || required.Intersect(granted).Any() ? principal : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace Owin
{
    using System;
    using IdentityServer3.AccessTokenValidation;

    public static class IdentityServerBearerTokenValidationAppBuilderExtensions
    {
        public static IAppBuilder UseIdentityServerBearerTokenAuthentication(this IAppBuilder app, IdentityServerBearerTokenAuthenticationOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            return app.Use(typeof(IdentityServerBearerTokenValidationMiddleware), options);
        }
    }
}
