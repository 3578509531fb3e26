/*
 * Plain holder for the Ebbot chat widget settings; SupportedBrands and SupportedCustomers start as
 * empty arrays rather than null.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class EbbotSettings
    {
        public string BotId { get; set; }
        public string InitUrl { get; set; }
        public bool IsVerbose { get; set; }
        public string HostUrl { get; set; }
        public int HostWidth { get; set; }
        public int HostHeight { get; set; }

        public string[] SupportedBrands { get; set; } = [];

        public string[] SupportedCustomers { get; set; } = [];
    }
}
