/*
 * Holds the APStore string-to-string map, passing "Redirects" to the Settings base as its section
 * name; the map is null until assigned.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Configuration
{
    public sealed class APStoreRedirectSettings : Settings<APStoreRedirectSettings>
    {
        public static APStoreRedirectSettings Instance => _settings.Get();
        public Dictionary<string,string> APStore { get; set; }

        public APStoreRedirectSettings() : base("Redirects", null, true) { }

        private static APStoreRedirectSettings _settings = new APStoreRedirectSettings();
    }
}
