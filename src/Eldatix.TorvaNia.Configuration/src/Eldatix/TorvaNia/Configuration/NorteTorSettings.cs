
/*
 * Binds the NorteTorSettings section into a cached object. None of its properties has an
 * initializer, so each keeps its type default when the section or its key is absent.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class NorteTorSettings : Settings<NorteTorSettings>
    {
        private static NorteTorSettings _settings = new NorteTorSettings();

        public static NorteTorSettings Instance => _settings.Get();

        public NorteTorSettings() : base(sectionName: "NorteTorSettings" )
        {
        }

        public int PortNo { get; set; }

        public string LocationConfigPath { get; set; }

        public string[] AskControlVersion { get; set; }

        public string[] AskGuardVersion { get; set; }

        public bool CreateDispensePhoto { get; set; }

        public bool IsTest { get; set; }
    }
}
