/*
 * Wraps ChunkingCookieManager so that every cookie read, write and delete goes through a key that
 * may be rewritten for the current request. GetKey uses the request PathBase, trimmed of slashes,
 * as a middle segment. For the short name it takes one of three sources: a "tenant:" token in the
 * Referer's acr_values query on signin-oidc callbacks, the "cust_name" context item, or the first
 * segment of the request path. All three operations rename keys the same way, so a cookie is found
 * again only when a later request yields the same PathBase and short name.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace Eldatix.TorvaNia.Core.Classes;

public class CustomCookieManager : ICookieManager
{
    private readonly CoreEventSource _logger;
    private readonly ChunkingCookieManager _internalCookieManager;

    public CustomCookieManager(CoreEventSource logger)
    {
        _logger = logger;
        _internalCookieManager = new ChunkingCookieManager();
    }

    public void AppendResponseCookie(HttpContext context, string key, string value, CookieOptions options)
    {
        key = GetKey(context, key);

        _internalCookieManager.AppendResponseCookie(context, key, value, options);
    }

    public void DeleteCookie(HttpContext context, string key, CookieOptions options)
    {
        key = GetKey(context, key);

        _internalCookieManager.DeleteCookie(context, key, options);
    }

    public string GetRequestCookie(HttpContext context, string key)
    {
        key = GetKey(context, key);

        return _internalCookieManager.GetRequestCookie(context, key);
    }

    /// <summary>
    /// For key "Auth", application name "portal" and short name "t1", the result is
    /// "Auth.portal.t1".
    /// </summary>
    public static string GetCookieName(string key, string? applicationName, string shortName) => $"{key}.{applicationName}.{shortName}";

    private string GetKey(HttpContext context, string key)
    {
        var updatedKey = key;

        try
        {
            var cookieName = context?.Request?.PathBase.Value?.Trim('/');

            // Without a PathBase the key is left unchanged, so an app hosted at the root keeps the
            // plain cookie name.
            if (string.IsNullOrEmpty(cookieName))
            {
                return key;
            }

            var cookieShortName = new Func<StringValues, string?>(referer =>
            {
                // Only a single Referer value is parsed; none or several fall through to the
                // "cust_name" item.
                if (referer.Count == 1)
                {
                    var refererParams = QueryHelpers.ParseNullableQuery(referer.First());

                    if (refererParams.ContainsKey("acr_values") && ((string?)refererParams["acr_values"])?.Contains("tenant:") is true)
                    {
                        // For acr_values "idp:x tenant:t1", splitting on spaces finds "tenant:t1"
                        // and splitting on colons gives "t1". A bare "tenant:" yields an empty
                        // last part and falls through.
                        var tenantTokenParts = ((string)refererParams["acr_values"]).Split(new string[] { " " }, StringSplitOptions.None)
                                                                       .First(value => value.Contains("tenant:"))
                                                                       .Split(new string[] { ":" }, StringSplitOptions.None);

                        var name = tenantTokenParts.Last();

                        if (!string.IsNullOrEmpty(name))
                        {
                            return name;
                        }
                    }
                }

                return context.Items?.FirstOrDefault(item => item.Key?.ToString() == "cust_name").Value?.ToString();
            });

            // On the OIDC callback path the short name comes from the Referer or context items
            // instead of the path.
            if (context?.Request?.Path.Value?.ToLower().Contains("signin-oidc") is true)
            {
                var shortName = cookieShortName(context.Request.Headers["Referer"]);

                if (!string.IsNullOrEmpty(shortName))
                {
                    // The assignment lets the finally block log the rewritten key.
                    return updatedKey = GetCookieName(key, cookieName, shortName);
                }

                return key;
            }
            else
            {
                // Path "/t1/home" gives short name "t1".
                if (context?.Request?.Path.Value?.Trim('/').Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() is string shortName && !string.IsNullOrEmpty(shortName))
                {
                    return updatedKey = GetCookieName(key, cookieName, shortName);
                }

                return key;
            }
        }
        catch (Exception ex)
        {
            // Any exception leaves the original key in use.
            _logger.GettingUpdatedKeyForCookieFailed(key, ex.ToString());

            return key;
        }
        finally
        {
            _logger.CookieKeyUpdated(key, updatedKey);
        }
    }
}
