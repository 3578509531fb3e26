using Eldatix.TorvaNia.Core;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Represents specific <see cref="string"/> and mapping to <see cref="TorvaNiaTheme"/>.
    /// </summary>
    public sealed class UriTheme
    {
        /// <summary>
        /// An uri part to check.
        /// </summary>
        /// <value></value>
        public string UriPart { get; set; }

        /// <summary>
        /// Gets or sets theme.
        /// </summary>
        /// <value></value>
        public TorvaNiaTheme Theme { get; set; }
    }
}
