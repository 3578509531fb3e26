// Stand-in for the part of the Galrito CompactTalk framework that is not in this tree (not the real library).
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Configuration
{
    /// <summary>
    /// The server's system configuration; only the ERP tray-configuration switch is read here.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public class SystemConfig
    {
        private static readonly SystemConfig Current = new SystemConfig();

        public static SystemConfig Get() => Current;

        [DataMember]
        public ErpConfig ERP { get; set; } = new ErpConfig();
    }

    [DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public class ErpConfig
    {
        [DataMember]
        public TrayConfigurationConfig TrayConfiguration { get; set; } = new TrayConfigurationConfig();
    }

    [DataContract(Namespace = "http://www.galrito.example/CompactTalk")]
    public class TrayConfigurationConfig
    {
        [DataMember]
        public bool Enabled { get; set; }
    }
}
