/*
 * Binds the Styles section into an array of URI-part and theme pairs, and adds an internal string
 * extension that swaps the host of a URI.
 */
using System;


namespace Eldatix.TorvaNia.Configuration
{
    public sealed class StylesSettings : Settings<StylesSettings>
    {
        private static StylesSettings _settings = new StylesSettings();

        public static StylesSettings Instance => _settings.Get();
        
        public StylesSettings() : base(sectionName: "Styles" )
        {
        }

        /// <summary>
        /// Null when the section or key is missing.
        /// </summary>
        public UriTheme[] UriThemes { get; set; }
    }

    public sealed class UriTheme
    {
        public string UriPart { get; set; }

        public TorvaNiaTheme Theme { get; set; }
    }

    internal static class UriHelper
    {
        /// <summary>
        /// Null or empty input on either side returns source unchanged. Otherwise the scheme, port,
        /// path and query are kept and only the host changes, and a trailing slash, such as the one
        /// Uri adds for an empty path, is trimmed. An invalid source makes UriBuilder throw
        /// UriFormatException.
        /// </summary>
        public static string ReplaceIpAddress(this string source, string ipAddress)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(ipAddress))
            {
                return source;
            }

            var uriBuilder = new UriBuilder(source)
            {
                Host = ipAddress,
            };

            return uriBuilder.Uri.ToString().TrimEnd('/');
        }
    }
}
