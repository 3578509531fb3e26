/*
 * Resolves the theme from acr values, a URL or settings, where each source may yield null. It also
 * gives the request's base URI and builds application URLs from application, short name and theme.
 */
using Eldatix.TorvaNia.Configuration;
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IIdentityContextService
    {
        TorvaNiaTheme? GetThemeFromAcrValues(IEnumerable<string> acrValues);
        TorvaNiaTheme? GetThemeFromUrl(string url);
        TorvaNiaTheme? GetThemeFromSettings();
        Uri GetBaseUriFromRequest();
        string GetApplicationUrl(string application, string shortName, string theme);
    }
}
