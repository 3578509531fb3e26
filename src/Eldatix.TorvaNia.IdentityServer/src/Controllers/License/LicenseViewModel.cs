/*
 * Groups license documents, branding and version strings, two URLs and a string-to-string
 * translation table into one mutable object.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.License;

public sealed class LicenseViewModel
{
    public LicenseDocument[] Documents { get; set; }

    public string SiteName { get; set; }

    public string Theme { get; set; }

    public string CustomerShortName { get; set; }

    public string CustomerImage { get; set; }

    public string AppVersion { get; set; }

    public string Url { get; set; }

    public string ReturnUrl { get; set; }

    /// <summary>
    /// Null until assigned, since no property here has an initializer.
    /// </summary>
    public Dictionary<string, string> Translations { get; set; }
}
