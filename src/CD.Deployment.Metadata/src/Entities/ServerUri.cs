using System;

namespace Eldatix.CD.Deployment.Metadata.Entities
{
    /// <summary>
    /// Server host address split into parts so the host, port and path suffix can be changed one
    /// by one. The suffix is the path after the port, written without a leading slash.
    /// </summary>
    public class ServerUri
    {
        public string Scheme { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string Suffix { get; set; }

        public static ServerUri Parse(string uriString)
        {
            var uri = new Uri(uriString);

            return new ServerUri
            {
                Scheme = uri.Scheme,
                Host = uri.Host,
                Port = uri.Port,
                Suffix = uri.AbsolutePath.TrimStart('/')
            };
        }

        public ServerUri Clone() => (ServerUri) MemberwiseClone();

        public override string ToString() => $"{Scheme}://{Host}:{Port}/{Suffix?.TrimStart('/')}";
    }
}
