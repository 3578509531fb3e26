using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Partner theme settings.
    /// </summary>
    public sealed class StylesSettings : Settings<StylesSettings>
    {
        /// <summary>
        /// Bound from the "Styles" section. UriThemes is null when the section lists none.
        /// </summary>
        private static StylesSettings _settings = new StylesSettings();
        
        /// <summary>
        /// Gets instance.
        /// </summary>
        /// <value></value>
        public static StylesSettings Instance => _settings.Get();

        /// <inheritdoc />
        public StylesSettings() : base("Styles")
        {
        }

        /// <summary>
        /// Gets or sets array of <see cref="UriTheme"/>.
        /// </summary>
        /// <value></value>
        public UriTheme[] UriThemes { get; set; }
    }
}
