/*
 * Adds InvalidatedUserCheckOwinMiddleware to the OWIN pipeline with the identity base URI as its
 * argument, and returns the builder for chaining.
 */
using Owin;
using Eldatix.TorvaNia.Application.Security;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class InvalidatedUserCheckExtensions
    {
        public static IAppBuilder UseInvalidatedUserCheck(this IAppBuilder app, string identityBaseUri)
        {
            return app.Use<InvalidatedUserCheckOwinMiddleware>(identityBaseUri);
        }
    }
}
