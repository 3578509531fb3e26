using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Helpers;

public static class UriHelper
{
    public const string LoginHintQueryParameter = "LoginHint";
    public const string LoginMethodQueryParameter = "LoginMethod";
    public const string ErrorQueryParameter = "x-selvovel-error";
    public const string LoginRetryQueryParameter = "x-selvovel-login-retry";
    /// <summary>
    /// Case-insensitive, so "loginhint" is removed just like "LoginHint".
    /// </summary>
    private static readonly HashSet<string> KnownQueryParameters = new HashSet<string>(new[]
                                                                                       {
                                                                                           LoginHintQueryParameter,
                                                                                           LoginMethodQueryParameter,
                                                                                           LoginRetryQueryParameter,
                                                                                           ErrorQueryParameter
                                                                                       }, StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Matches any character other than a letter, digit, dot, underscore or hyphen.
    /// </summary>
    private static readonly Regex SanitizeBlobNameRegEx = new Regex("[^a-zA-Z0-9\\._\\-]");

    /// <summary>
    /// Names from both enums, matched case-insensitively against path segments.
    /// </summary>
    private static readonly HashSet<string> PossibleThemes = new HashSet<string>(Enum.GetNames(typeof(TorvaNiaTheme))
                                                                                            .Concat(Enum.GetNames(typeof(TorvaNiaEnvironment)))
                                                                                            .Distinct(),
                                                                                  StringComparer.OrdinalIgnoreCase);

    public static string ReplaceIpAddress(this string source, string ipAddress)
    {
        if (source is null || ipAddress is null)
            return source;
        
        var builder = new UriBuilder(source)
        {
            Host = ipAddress
        };
        return builder.Uri.ToString();
    }

    public static bool IsStaticFile(this string source)
    {
        return Regex.IsMatch(source, @"\.\w{2,5}(\?.+)?$");
    }

    public static string GetUrlTheme(this Uri uri)
    {
        // Returns the first matching segment with its trailing slash still on, e.g. "Name/" from
        // "/x/Name/y". Returns an empty string when none match.
        return uri.Segments?.FirstOrDefault(x => PossibleThemes.Contains(x?.Trim('/'))) ?? string.Empty;
    }

    /// <summary>
    /// Removes chars that are illegal characters within azure blob container names/naming.
    /// </summary>
    /// <returns>The source string with illegal chars removed.</returns>
    public static string ToSafeBlobName(this string source)
    {
        // "my file#1.txt" gives "my_file_1.txt". Underscores at both ends are then trimmed, even
        // ones already in the source: "_a_" gives "a". Null and empty are returned unchanged.
        return string.IsNullOrEmpty(source) ? source : SanitizeBlobNameRegEx.Replace(source, "_").Trim('_');
    }

    #region MS OIDC
    
    /// <summary>
    /// Creates a redirect URI based on the provided URI while allowing for overrides of existing query parameters.
    /// </summary>
    /// <param name="requestUri">The original request URI to generate the redirect URI from.</param>
    /// <param name="baseUri">Perpetual base URI that shall be part of the new URI.</param>
    /// <param name="path">Optional additional path to append to the redirect URI.</param>
    /// <param name="overrides">Optional dictionary containing parameter names and their override values.</param>
    /// <returns>
    /// A new URI that combines query and fragment parameters from both the original request URI and the optional overrides dictionary;
    /// parameters with matching names in the overrides dictionary will replace the ones in the original request URI.
    /// </returns>
    public static string CreateRedirectUri(this string requestUri,
                                           string baseUri,
                                           string path = null,
                                           params (string Key, string Value)[] overrides)
    {
        var basePrefix = NormalizeBase(baseUri);
        var (relPath, rawQuery, fragment) = SplitPathQueryFragment(StripBasePrefix(requestUri, basePrefix));
        relPath = MergePath(relPath, path);
        // Overridden keys move to the end of the query; untouched pairs keep their order.
        var kvps = ApplyOverrides(ParseKeyValuePairs(rawQuery), overrides);
        return BuildUrl(basePrefix, relPath, BuildQueryString(kvps), fragment);
    }

    /// <summary>
    /// Removes known string query parameters from a URI while preserving other query parameters.
    /// For example it removes: LoginHint & LoginMethod query parameters.
    /// </summary>
    /// <param name="requestUri">The original request URI</param>
    /// <param name="baseUri">Perpetual base URI that shall be part of the new URI.</param>
    /// <returns>A new URI with the <see cref="KnownQueryParameters"/> removed, if any were present.</returns>
    public static string RemoveKnownQueryParameters(this string requestUri, string baseUri)
    {
        var basePrefix = NormalizeBase(baseUri);
        var (relPath, rawQuery, fragment) = SplitPathQueryFragment(StripBasePrefix(requestUri, basePrefix));
        // All other pairs keep their order but are decoded and re-encoded, so their spelling can
        // change.
        var kvps = ParseKeyValuePairs(rawQuery)
                  .Where(kv => !KnownQueryParameters.Contains(kv.Key))
                  .ToList();
        return BuildUrl(basePrefix, relPath, BuildQueryString(kvps), fragment);
    }

    private static string NormalizeBase(string baseUri)
    {
        // Throws NullReferenceException for a null baseUri. Trimming the slash keeps BuildUrl from
        // writing "//".
        return baseUri.TrimEnd('/');
    }

    private static string StripBasePrefix(string requestUri, string basePrefix)
    {
        // The match is case-insensitive. A URI outside the base is kept whole as the tail, and
        // BuildUrl still prepends the base to it.
        if (!requestUri.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            return requestUri;
        var span = requestUri.AsSpan();
        return span[basePrefix.Length..].ToString();
    }

    private static (string Path, string Query, string Fragment) SplitPathQueryFragment(string tail)
    {
        // The fragment is cut off first, because a '?' after '#' belongs to the fragment, not to
        // the query.
        int fragPos = tail.IndexOf('#')
            , queryPos;
        string fragment = fragPos < 0 ? "" : tail[fragPos..];
        // Remove the fragment from the tail since we don't need it for further processing.
        // As well as if there is no fragment we don't have to bother going further.
        tail = fragPos >= 0 ? tail[..fragPos] : tail;
        queryPos = tail.IndexOf('?');
        // The trailing slash is dropped so MergePath never writes "//". A bare "/" becomes "",
        // which BuildUrl turns back into "/".
        string path = (queryPos >= 0 ? tail[..queryPos] : tail).TrimEnd('/');
        string query = queryPos < 0 ? "" : tail[(queryPos + 1)..];

        return (path, query, fragment);
    }

    private static string MergePath(string originalPath, string extraPath)
    {
        if (string.IsNullOrEmpty(extraPath))
            return originalPath;
        // A path made only of slashes leaves the original path unchanged.
        var trimmedExtra = extraPath.Trim('/');
        return string.IsNullOrEmpty(trimmedExtra)
            ? originalPath
            : $"{originalPath}/{trimmedExtra}";
    }

    private static List<(string Key, string Value)> ParseKeyValuePairs(string rawQuery)
    {
        if (string.IsNullOrEmpty(rawQuery))
            return new List<(string Key, string Value)>();
        return rawQuery
              .Split('&', StringSplitOptions.RemoveEmptyEntries)
              .Select(p =>
              {
                  // Split at the first '=' only, so values containing '=' stay whole. A key
                  // without '=' gets an empty value. UrlDecode also turns '+' into a space.
                  var parts = p.Split('=', 2);
                  return (Key: WebUtility.UrlDecode(parts[0]),
                          Value: parts.Length > 1
                              ? WebUtility.UrlDecode(parts[1])
                              : "");
              })
              .ToList();
    }

    private static List<(string Key, string Value)> ApplyOverrides(List<(string Key, string Value)> original,
                                                                   (string Key, string Value)[] overrides)
    {
        if (overrides == null || overrides.Length == 0)
            return original;
        // Every override key removes its originals, even when its own value is null, so a null
        // value deletes the parameter. Entries with empty keys are dropped, not added.
        var overrideKeys = new HashSet<string>(overrides.Select(x => x.Key), StringComparer.OrdinalIgnoreCase);
        var combined = original.Where(kv => !overrideKeys.Contains(kv.Key))
                               .Concat(overrides.Where(x => !string.IsNullOrEmpty(x.Key) && x.Value is not null))
                               .Select(x => (Key: x.Key, Value: x.Value))
                               .ToList();
        return combined;
    }

    private static string BuildQueryString(IEnumerable<(string Key, string Value)> kvps)
    {
        var parts = kvps
                   .Select(kv => $"{WebUtility.UrlEncode(kv.Key)}={WebUtility.UrlEncode(kv.Value)}")
                   .ToArray();
        return parts.Length > 0
            ? "?" + string.Join("&", parts)
            : "";
    }

    private static string BuildUrl(string basePrefix, string path, string query, string fragment)
    {
        // Ensures exactly one leading slash; an empty path gives "/".
        var safePath = path.StartsWith("/")
            ? path
            : $"/{path}";
        return basePrefix + safePath + query + fragment;
    }
    #endregion
}
