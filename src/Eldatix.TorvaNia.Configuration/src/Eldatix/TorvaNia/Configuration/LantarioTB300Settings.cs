
/*
 * Binds the LantarioTB300Settings section into a cached object reached through Instance.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class LantarioTB300Settings : Settings<LantarioTB300Settings>
    {
        private static LantarioTB300Settings _settings = new LantarioTB300Settings();

        public static LantarioTB300Settings Instance => _settings.Get();

        public LantarioTB300Settings() : base(sectionName: "LantarioTB300Settings")
        {
        }

        /// <summary>
        /// No property has an initializer, so zero, null and false apply whenever the section or a
        /// key is absent.
        /// </summary>
        public int PortNo { get; set; }

        public string LocationConfigPath { get; set; }

        public string[] TBControlVersion { get; set; }

        public bool CreateDispensePhoto { get; set; }

        public bool IsTest { get; set; }
    }
}
