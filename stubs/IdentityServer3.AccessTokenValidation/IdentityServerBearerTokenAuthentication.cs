// Stand-in for IdentityServer3.AccessTokenValidation (not the real library). No identity server
// stands behind it, so no token is ever validated: requests stay anonymous and endpoints that
// require an authorized user refuse them.
namespace IdentityServer3.AccessTokenValidation
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.Owin;

    public class IdentityServerBearerTokenAuthenticationOptions
    {
        public string Authority { get; set; }

        public IEnumerable<string> RequiredScopes { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public bool DelayLoadMetadata { get; set; }

        public string NameClaimType { get; set; }

        public string RoleClaimType { get; set; }
    }

    public class IdentityServerBearerTokenValidationMiddleware : OwinMiddleware
    {
        public IdentityServerBearerTokenValidationMiddleware(OwinMiddleware next, IdentityServerBearerTokenAuthenticationOptions options)
            : base(next)
        {
            Options = options;
        }

        public IdentityServerBearerTokenAuthenticationOptions Options { get; }

        public override Task Invoke(IOwinContext context) => Next.Invoke(context);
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
