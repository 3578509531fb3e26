/*
 * Derives customer application URLs and UI themes from the current HTTP request, IdentityServer
 * acr values and module settings. GetApplicationUrl builds on GetBaseUriFromRequest, which reads
 * scheme, host and port from the request. If reading the request fails, it falls back to the
 * configured base URI only for on-premise deployments. Each theme lookup returns null when nothing
 * decides a theme, so callers can try them in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal class IdentityContextService: IIdentityContextService
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IIdentityServerModuleSettings _settings;
    private readonly ILogger<IdentityContextService> _logger;

    public IdentityContextService(IHttpContextAccessor httpContextAccessor, IIdentityServerModuleSettings settings,
        ILogger<IdentityContextService> logger)
    {
        _httpContextAccessor = httpContextAccessor;
        _settings = settings;
        _logger = logger;
    }
    
    public string? GetApplicationUrl(string application, string shortName, string? theme)
    {
        string? baseUri = GetBaseUriFromRequest()?.ToString();

        if (string.IsNullOrWhiteSpace(baseUri))
        {
            _logger.LogDebug("Application URL cannot be obtained for '{Application}' and customer '{ShortName}'", 
                application, shortName);

            return null;
        }
        
        // Removes every trailing slash, such as the one Uri.ToString adds for a URI with no path,
        // so the segments below are joined by a single slash.
        while (baseUri[^1] == '/')
        {
            baseUri = baseUri[..^1];
        }
        
        string url = $"{baseUri}/{application}/{shortName}";

        // A theme equal to Default, ignoring case, is left out. A null theme appends an empty
        // segment, giving 'base/app/customer/', and TrimEnd below removes that slash.
        if (theme?.ToLower() != TorvaNiaTheme.Default.ToString().ToLower())
        { 
            url += $"/{theme?.ToLower()}";
        }

        url = url.TrimEnd('/');
        
        _logger.LogDebug("Obtained application URL ({URL}) for '{Application}' and customer '{ShortName}'", 
            url, application, shortName);

        return url;
    }
    
    public TorvaNiaTheme? GetThemeFromAcrValues(IEnumerable<string>? acrValues)
    {
        if (acrValues == null)
        {
            return null;
        }
        
        // Only the first value starting with 'theme:' is used. The text after its last colon is
        // parsed ignoring case, and a name that does not parse gives null.
        string? themeAcrValue = acrValues.FirstOrDefault(a => a.StartsWith("theme:"));

        if (themeAcrValue != null
            && Enum.TryParse(themeAcrValue.Split(':').Last(), true, out TorvaNiaTheme theme))
        {
            _logger.LogDebug("Theme '{Theme}' detected from arc value '{AcrValue}'", theme, themeAcrValue);

            return theme;
        }

        return null;
    }

    public TorvaNiaTheme? GetThemeFromUrl(string? url)
    {
        // Each configured UriPart is used as a case-insensitive regular expression, and the first
        // one that matches the URL wins.
        UriTheme? uriTheme = url == null
            ? null
            : _settings.Styles?.UriThemes?
                .FirstOrDefault(x => new Regex(x.UriPart, RegexOptions.IgnoreCase).IsMatch(url));
        // With no match, or with a null URL, the theme falls back to the single configured brand,
        // and zero or several brands give null.
        TorvaNiaTheme? theme = uriTheme?.Theme 
                                  ?? (_settings.Security.Brands?.Count == 1
                                      ? (TorvaNiaTheme)_settings.Security.Brands.Single()
                                      : null);

        if (theme != null)
        {
            _logger.LogDebug("Theme '{Theme}' detected from url '{Url}' (available settings: {ThemeConfiguration})", 
                theme, url, _settings.Styles?.UriThemes?.Select(x => $"{x.UriPart}: {x.Theme}").Aggregate("", (x, y) => x + ", " + y));
        }
        
        return theme;
    }

    /// <summary>
    /// Only on-premise deployments with exactly one brand id get a theme from settings.
    /// </summary>
    public TorvaNiaTheme? GetThemeFromSettings() =>
        _settings.Connectivity.IsOnPremise && _settings.Security.BrandIds?.Length == 1
                ? (TorvaNiaTheme)_settings.Security.BrandIds.Single()
                : null;

    public Uri? GetBaseUriFromRequest()
    {
        try
        {
            // A missing HttpContext throws here and leads to the fallback below. The built URI has
            // scheme, host and port but no path, and when no port is given the scheme's default
            // applies.
            HttpRequest request = _httpContextAccessor.HttpContext!.Request;
            var uriBuilder = new UriBuilder
            {
                Scheme = request.Scheme, 
                Host = request.Host.Host
            };

            if (request.Host.Port != null)
            {
                uriBuilder.Port = request.Host.Port.Value;
            }

            return uriBuilder.Uri;
        }
        catch (Exception e)
        {
            _logger.LogWarning("Getting customer base uri from the request failed: {Exception}", e);
            
            return _settings.Connectivity.IsOnPremise ? new Uri(_settings.Connectivity.BaseUri) : null;
        }
    }
}
