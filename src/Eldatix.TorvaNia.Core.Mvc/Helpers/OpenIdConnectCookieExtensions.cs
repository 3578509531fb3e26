using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;

namespace Eldatix.TorvaNia.Core.Helpers;

public static class OpenIdConnectCookieExtensions
{
    private static readonly string[] Prefixes = [".AspNetCore.OpenIdConnect.Nonce.", ".AspNetCore.Correlation."];

    /// <summary>
    /// Deletes the nonce and correlation cookies of earlier sign-in attempts that never came back, keeping the
    /// last <paramref name="keep" /> of each kind the request carries, so repeated challenges do not grow the
    /// request's cookie header without end.
    /// </summary>
    public static void CleanOpenIdAuthenticationCookies(this RedirectContext context, int keep)
    {
        foreach (var prefix in Prefixes)
        {
            var names = context.Request.Cookies.Keys.Where(x => x.StartsWith(prefix, StringComparison.Ordinal)).ToList();

            foreach (var name in names.Take(Math.Max(0, names.Count - keep)))
            {
                context.Response.Cookies.Delete(name, new CookieOptions { Path = context.Request.PathBase.HasValue ? context.Request.PathBase.Value : "/" });
            }
        }
    }
}
