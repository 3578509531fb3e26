using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Settings is represented by <c>NorteTorSettings</c>.
    /// </summary>
    public class NorteTorSettings : Settings<NorteTorSettings>
    {
        /// <summary>
        /// Bound from the "NorteTorSettings" section. An absent PortNo stays 0, and absent
        /// version arrays stay null.
        /// </summary>
        private static NorteTorSettings _settings = new NorteTorSettings();
        
        /// <summary>
        /// Gets instance.
        /// </summary>
        /// <value></value>
        public static NorteTorSettings Instance => _settings.Get();

        /// <inheritdoc />
        public NorteTorSettings() : base("NorteTorSettings")
        {
        }

        /// <summary>
        /// Gets or sets port number for the connection to be established between Control and ASK200.
        /// </summary>
        /// <value></value>
        public int PortNo { get; set; }

        /// <summary>
        /// Gets or sets path to the location configuration file.
        /// </summary>
        /// <value></value>
        public string LocationConfigPath { get; set; }

        /// <summary>
        /// Gets or sets supported Lantario Control version.
        /// </summary>
        /// <value></value>
        public string[] AskControlVersion { get; set; }

        /// <summary>
        /// Gets or sets supported Lantario Guard version.
        /// </summary>
        /// <value></value>
        public string[] AskGuardVersion { get; set; }

        /// <summary>
        /// False unless the key is present.
        /// </summary>
        public bool CreateDispensePhoto { get; set; }

        /// <summary>
        /// Only for testing purpose! Makes Lantario driver to emulate Tool Crib actual positions.
        /// </summary>
        /// <value></value>
        public bool IsTest { get; set; }
    }
}
