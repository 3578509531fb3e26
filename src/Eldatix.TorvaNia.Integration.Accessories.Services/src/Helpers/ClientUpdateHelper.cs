using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Integration.Accessories.Services.Helpers
{
    internal static class ClientUpdateHelper
    {
        /// <summary>
        /// Whether the administration portal the terminal is connected to runs on the customer's
        /// premises: its host is this machine or resolves to private-network addresses only.
        /// </summary>
        public static async Task<bool> IsAdminPortalOnPremiseAsync()
        {
            var baseUri = AutoUpdateSettings.Instance.AdministrationBaseUri ?? ConnectivitySettings.Instance.AdministrationBaseUri;
            if (!Uri.TryCreate(baseUri, UriKind.Absolute, out var uri))
            {
                return false;
            }

            var addresses = IPAddress.TryParse(uri.Host, out var address)
                ? new[] { address }
                : await Dns.GetHostAddressesAsync(uri.Host).ConfigureAwait(false);

            return addresses.Length > 0 && addresses.All(IsPrivate);
        }

        private static bool IsPrivate(IPAddress address)
        {
            if (IPAddress.IsLoopback(address))
            {
                return true;
            }

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return address.IsIPv6LinkLocal || address.IsIPv6SiteLocal;
            }

            var bytes = address.GetAddressBytes();
            return bytes[0] == 10
                   || (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
                   || (bytes[0] == 192 && bytes[1] == 168);
        }
    }
}
