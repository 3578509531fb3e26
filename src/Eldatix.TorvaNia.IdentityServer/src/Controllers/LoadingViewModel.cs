/*
 * Carries the data the Loading view renders. LicenseController sets RedirectUrl to the return URL
 * after the builder has filled the branding, version and translations.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Controllers
{
    public class LoadingViewModel
    {
        public string RedirectUrl { get; set; }

        public string SiteName { get; set; }

        public string Theme { get; set; }

        public string CustomerShortName { get; set; }

        public string CustomerImage { get; set; }

        public string AppVersion { get; set; }

        public Dictionary<string, string> Translations { get; set; }
    }
}
