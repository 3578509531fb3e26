/*
 * Pipeline helpers for the host. One installs an exception handler branch that answers any
 * unhandled exception with a fixed plain-text 500 response. The other sets the request path base
 * from the module settings.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Options;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using System;

namespace Microsoft.AspNetCore.Builder
{
    internal static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseApplicationExceptionHandler(this IApplicationBuilder builder)
        {
            return builder.UseExceptionHandler(subApp =>
            {
                subApp.Run(async context =>
                {
                    context.Response.StatusCode = 500;
                    context.Response.ContentType = "text/plain";
                    // The response body is a constant string and carries no exception details.
                    await context.Response.WriteAsync("Internal server error");
                });
            });
        }
        
        public static IApplicationBuilder UsePathBase(this IApplicationBuilder builder, IIdentityServerModuleSettings settings)
        {
            // A leading slash is prepended, so an IdentityUrlPath of "identity" gives the path
            // base "/identity".
            return builder.UsePathBase("/" + settings.IdentityUrlPath);
        }
    }
}
