using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    /// <summary>
    /// The identity server's settings (root of PackageRoot/Config/Settings.json): the global switches
    /// and one section per portal. A portal whose Connectivity.BaseUri is not an absolute URI gets no host.
    /// </summary>
    public sealed class IdentityServerSettings : Settings<IdentityServerSettings>
    {
        private static readonly IdentityServerSettings _settings = new IdentityServerSettings();

        public static IdentityServerSettings Instance => _settings.Get();

        public IdentityServerSettings() : base(sectionName: null)
        {
        }

        public IdentityServerGlobalSettings Global { get; set; } = new IdentityServerGlobalSettings();

        public IdentityServerModuleSettings ManagementPortal { get; set; }

        public IdentityServerModuleSettings AdminPortal { get; set; }

        public IdentityServerModuleSettings ShopFloorInterface { get; set; }
    }

    /// <summary>
    /// Switches shared by all portals (section "Global").
    /// </summary>
    public sealed class IdentityServerGlobalSettings
    {
        public bool IsDocker { get; set; }

        public int DockerExposePort { get; set; }

        public string ForwardedHostHeaderName { get; set; }

        public bool DisableLegalDocumentsCheck { get; set; }

        public bool EnableAllFeatures { get; set; }

        public string[] EnabledFeatures { get; set; }

        public string[] EUCountryCodes { get; set; }
    }
}
