using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Eldatix.CD.Environment.Contracts
{
    /// <summary>
    /// Picks the transport of the hosting endpoints. Windows keeps the named pipes. Mono has no
    /// duplex session channel over net.pipe, so on Unix the same endpoints use net.tcp on
    /// 127.0.0.1 without security, each address on a port derived from its path.
    /// </summary>
    public static class HostingBinding
    {
        private const int FirstPort = 20000;
        private const int PortCount = 10000;

        public static bool UseTcp
        {
            get { return System.Environment.OSVersion.Platform == PlatformID.Unix; }
        }

        /// <summary>
        /// Returns the pipe binding as it is, or on Unix a net.tcp binding with its timeouts.
        /// </summary>
        public static Binding Select(NetNamedPipeBinding pipeBinding)
        {
            if (!UseTcp)
            {
                return pipeBinding;
            }

            return new NetTcpBinding(SecurityMode.None)
            {
                OpenTimeout = pipeBinding.OpenTimeout,
                CloseTimeout = pipeBinding.CloseTimeout,
                SendTimeout = pipeBinding.SendTimeout,
                ReceiveTimeout = pipeBinding.ReceiveTimeout
            };
        }

        /// <summary>
        /// Maps a net.pipe address to the address the endpoint has on this platform. Host and
        /// client map the same address to the same port.
        /// </summary>
        public static string MapAddress(string pipeAddress)
        {
            if (!UseTcp)
            {
                return pipeAddress;
            }

            var path = new Uri(pipeAddress).AbsolutePath;
            // FNV-1a over the path: the same in every process, unlike String.GetHashCode.
            uint hash = 2166136261;
            foreach (var c in path)
            {
                hash = (hash ^ c) * 16777619;
            }

            return "net.tcp://127.0.0.1:" + (FirstPort + hash % PortCount) + path;
        }
    }
}
