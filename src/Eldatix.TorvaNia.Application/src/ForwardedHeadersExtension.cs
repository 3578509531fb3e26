/*
 * Registers an OWIN middleware that rewrites each request's scheme and host from proxy headers
 * before the rest of the pipeline runs. X-Forwarded-Proto replaces the scheme, and the configured
 * forwarded-host header (default X-Forwarded-Host) replaces the host. When either one changes, the
 * optional callback receives the old and new values, with null for any part left untouched.
 */
using Owin;
using Eldatix.TorvaNia.Configuration;
using System;
using System.Collections.Generic;
using Microsoft.Owin;

namespace Eldatix.TorvaNia.Application
{

    public static class ForwardedHeadersExtension
    {
        /// <summary>
        /// Read once, when the class is first used; a missing settings instance or header name
        /// falls back to X-Forwarded-Host.
        /// </summary>
        private static readonly string forwardedHostHeaderName = EnvironmentSettings.Instance?.ForwardedHostHeaderName ?? "X-Forwarded-Host";

        /// <summary>
        /// Sets the values for scheme/host to match the incoming HTTPS request.
        /// This is commonly needed when the site is behind an SSL-terminating load balancer.
        /// </summary>
        public static IAppBuilder UseForwardedHeaders(this IAppBuilder app, Action<(string scheme, string host), (string proto, string host)> onModifiedRequest = null)
        {
            return app.Use(async (context, next) =>
            {
                bool isModified = false;
                string oldScheme = null;
                string oldHost = null;
                string newScheme = null;
                string newHost = null;

                if (context.Request.Headers.ContainsKey("X-Forwarded-Proto"))
                {
                    oldScheme = context.Request.Scheme;
                    context.Request.Scheme = context.Request.Headers["X-Forwarded-Proto"];
                    newScheme = context.Request.Headers["X-Forwarded-Proto"];
                    isModified = true;
                }

                if (context.Request.Headers.ContainsKey(forwardedHostHeaderName))
                {
                    oldHost = context.Request.Host.Value;
                    // The header value becomes the host exactly as given, including any port it
                    // carries.
                    context.Request.Host = new HostString(context.Request.Headers[forwardedHostHeaderName]);
                    newHost = context.Request.Headers[forwardedHostHeaderName];

                    // Copies the current headers into a new case-insensitive dictionary and stores
                    // that copy as the OWIN request header collection.
                    var headersCollection = new Dictionary<string, string[]>(context.Request.Headers, StringComparer.OrdinalIgnoreCase);
                    context.Environment["owin.RequestHeaders"] = headersCollection;
                    isModified = true;
                }

                // The callback runs before next, so it sees the already rewritten request. For
                // example, a lone proto header of https on an http request yields (("http", null),
                // ("https", null)).
                if (isModified && onModifiedRequest != null)
                    onModifiedRequest((oldScheme, oldHost), (newScheme, newHost));

                // Always called, whether or not any header was applied.
                await next();
            });
        }
    }
}
