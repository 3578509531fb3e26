
namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// If the "ValviliaCatalog" section is missing, BaseUri and ApiKey stay null.
    /// </summary>
    public sealed class ValviliaCatalogSettings : Settings<ValviliaCatalogSettings>
    {
        private static ValviliaCatalogSettings _settings = new ValviliaCatalogSettings();

        public static ValviliaCatalogSettings Instance => _settings.Get();

        public ValviliaCatalogSettings() : base(sectionName: "ValviliaCatalog" )
        {
        }

        public string BaseUri { get; set; }
        public string ApiKey { get; set; }
    }
}
