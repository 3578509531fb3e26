using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Shell connectivity settings
    /// </summary>
    public class ShellConnectivitySettings : Settings<ShellConnectivitySettings>
    {
        /// <summary>
        /// Holder used only for Get. The values exposed through Instance are bound from the
        /// "Connectivity" section on first access.
        /// </summary>
        private static ShellConnectivitySettings _settings = new ShellConnectivitySettings();

        /// <summary>
        /// Gets instance.
        /// </summary>
        /// <value></value>
        public static ShellConnectivitySettings Instance => _settings.Get();

        /// <inheritdoc />
        public ShellConnectivitySettings() : base("Connectivity")
        {
        }

        public string ShopFloorInterfaceUri { get; set; }

        public string ShopFloorInterfaceBaseUri { get; set; }

        /// <summary>
        /// Customer name used with Redis cache to prevent cache overlappings.
        /// </summary>
        public string CustomerShortName { get; set; }
    }
}
