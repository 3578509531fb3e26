/*
 * Decides whether a URI's host resolves to this machine. It returns true if any resolved address
 * is a loopback address or one of the addresses of the local host name.
 */
using System.Linq;
using System.Net;

namespace Eldatix.AP.Common.Service
{
    public static class DnsHelper
    {
        public static bool IsLocalhostDnsCheck(System.Uri uri)
        {
            // Both lookups go through DNS, so a resolution failure throws an exception instead of
            // returning false.
            var getHostAddresses = Dns.GetHostAddresses(uri.Host);
            var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress hostAddress in getHostAddresses)
            {
                if (IPAddress.IsLoopback(hostAddress))
                {
                    return true;
                }
                if (localAddresses.Any(localAddress => hostAddress.Equals(localAddress)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
