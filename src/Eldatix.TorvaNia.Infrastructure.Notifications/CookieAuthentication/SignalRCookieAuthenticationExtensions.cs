using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using Owin;

namespace Eldatix.TorvaNia.Infrastructure.Notifications.CookieAuthentication
{
    /// <summary>
    /// Lets a SignalR client that cannot send headers on every request (a browser's WebSocket) authenticate with a
    /// cookie: negotiating with a bearer token sets a cookie holding that token, protected by the application's
    /// data protection provider; a later request without a token but with the cookie carries the token again, so
    /// the bearer authentication checks it as before. Web API requests do not take the cookie.
    /// </summary>
    public static class SignalRCookieAuthenticationExtensions
    {
        internal const string CookieAuthenticatedKey = "torvania.SignalRCookieAuthenticated";

        public static IAppBuilder UseSignalRCookieAuthentication(this IAppBuilder app, string name)
        {
            var provider = app.GetDataProtectionProvider()
                ?? throw new InvalidOperationException("SignalR cookie authentication needs a data protection provider.");
            return app.Use(typeof(SignalRCookieAuthenticationMiddleware), provider.Create("SignalRCookieAuthentication", name), name + ".SignalR");
        }

        public static HttpConfiguration ApplySignalRCookieAuthentication(this HttpConfiguration configuration)
        {
            configuration.MessageHandlers.Add(new RejectCookieAuthenticationHandler());
            return configuration;
        }

        private sealed class SignalRCookieAuthenticationMiddleware : OwinMiddleware
        {
            private readonly IDataProtector _protector;
            private readonly string _cookieName;

            public SignalRCookieAuthenticationMiddleware(OwinMiddleware next, IDataProtector protector, string cookieName)
                : base(next)
            {
                _protector = protector;
                _cookieName = cookieName;
            }

            public override Task Invoke(IOwinContext context)
            {
                var authorization = context.Request.Headers["Authorization"];
                if (string.IsNullOrEmpty(authorization))
                {
                    var token = Unprotect(Cookie(context.Request));
                    if (token != null)
                    {
                        context.Request.Headers.Set("Authorization", "Bearer " + token);
                        context.Set(CookieAuthenticatedKey, true);
                    }
                }
                else if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                    && context.Request.Path.Value?.EndsWith("/negotiate", StringComparison.OrdinalIgnoreCase) == true)
                {
                    var cookie = Convert.ToBase64String(_protector.Protect(Encoding.UTF8.GetBytes(authorization.Substring(7).Trim())));
                    context.Response.Headers.Append("Set-Cookie", _cookieName + "=" + Uri.EscapeDataString(cookie) + "; path=/; HttpOnly");
                }

                return Next.Invoke(context);
            }

            private string Cookie(IOwinRequest request)
            {
                var cookies = request.Headers["Cookie"];
                return cookies?.Split(';').Select(c => c.Trim())
                    .Where(c => c.StartsWith(_cookieName + "=", StringComparison.Ordinal))
                    .Select(c => Uri.UnescapeDataString(c.Substring(_cookieName.Length + 1)))
                    .FirstOrDefault();
            }

            private string Unprotect(string cookie)
            {
                if (string.IsNullOrEmpty(cookie))
                {
                    return null;
                }

                try
                {
                    var data = _protector.Unprotect(Convert.FromBase64String(cookie));
                    return data == null ? null : Encoding.UTF8.GetString(data);
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return null;
                }
            }
        }

        private sealed class RejectCookieAuthenticationHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.GetOwinContext()?.Get<bool>(CookieAuthenticatedKey) == true)
                {
                    return Task.FromResult(request.CreateResponse(HttpStatusCode.Unauthorized));
                }

                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
