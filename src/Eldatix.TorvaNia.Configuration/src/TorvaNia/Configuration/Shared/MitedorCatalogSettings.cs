/*
 * Holds the Mitedor catalog base URI and client credentials under the "MitedorCatalog" section
 * name; all three stay null until assigned.
 */
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Configuration.Shared
{
    public sealed class MitedorCatalogSettings : Settings<MitedorCatalogSettings>
    {
        public MitedorCatalogSettings() : base("MitedorCatalog", null, true) {}

        public static MitedorCatalogSettings Instance => _settings.Get();
        public string BaseUri { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }

        private static MitedorCatalogSettings _settings = new MitedorCatalogSettings();
    }
}
