
/*
 * Binds the Hardware section into a cached settings object reached through Instance.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class HardwareSettings : Settings<HardwareSettings>
    {
        private static HardwareSettings _settings = new HardwareSettings();

        public static HardwareSettings Instance => _settings.Get();

        /// <summary>
        /// A public field, not a property, so the configuration binder leaves it at its initializer
        /// of { 10 }.
        /// </summary>
        public int[] DigitalPersonaProductIds = { 10 };

        public HardwareSettings() : base(sectionName: "Hardware" )
        {
        }

        public string CogesComPort { get; set; }
          
    }
}
