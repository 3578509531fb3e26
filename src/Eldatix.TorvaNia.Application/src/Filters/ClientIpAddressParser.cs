/*
 * Reduces a client address that may carry a port to the bare address text, handling bracketed
 * IPv6, unbracketed IPv6 and IPv4 with a port.
 */
using System.Linq;
using System.Net;

namespace Eldatix.TorvaNia.Application.Filters
{
    public static class ClientIpAddressParser
    {
        public static string Parse(string ipWithOptionalPort)
        {
            if (string.IsNullOrWhiteSpace(ipWithOptionalPort))
            {
                return IPAddress.Any.ToString();
            }

            var result = ipWithOptionalPort.Trim();

            if (result.StartsWith("["))
            {
                var indexOfClosingSquareBracket = result.IndexOf(']');
                if (indexOfClosingSquareBracket > 0)
                {
                    // "[::1]:8080" gives "::1"; without a closing bracket the input falls through
                    // to the colon checks.
                    return result.Substring(1, indexOfClosingSquareBracket - 1);
                }
            }

            var indexOfColon = result.LastIndexOf(':');
            if (indexOfColon > 0)
            {
                if (result.Count(c => c == ':') > 1)
                {
                    return result;
                }

                return result.Substring(0, indexOfColon);
            }

            return result;
        }
    }
}
