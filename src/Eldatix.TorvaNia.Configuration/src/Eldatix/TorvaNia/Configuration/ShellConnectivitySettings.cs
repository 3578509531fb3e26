
/*
 * Binds the Connectivity section, which holds two shop-floor interface URIs and a customer short
 * name, into a cached object reached through Instance.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class ShellConnectivitySettings : Settings<ShellConnectivitySettings>
    {
        private static ShellConnectivitySettings _settings = new ShellConnectivitySettings();

        public static ShellConnectivitySettings Instance => _settings.Get();

        /// <summary>
        /// Without a Connectivity section, all three strings stay null.
        /// </summary>
        public ShellConnectivitySettings() : base(sectionName: "Connectivity" )
        {

        }

        public string ShopFloorInterfaceUri { get; set; }

        public string ShopFloorInterfaceBaseUri { get; set; }

        public string CustomerShortName { get; set; }

    }
}
