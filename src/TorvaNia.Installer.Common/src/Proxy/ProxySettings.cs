/*
 * Plain property bag for a proxy's host, port and credentials, all kept as strings.
 */
namespace TorvaNia.Installer.Common.Proxy
{
    public class ProxySettings
    {
        public string Host { get; set; }

        public string Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
