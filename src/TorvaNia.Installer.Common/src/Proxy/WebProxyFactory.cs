/*
 * Turns a proxy URI and credentials into an IWebProxy and logs which proxy is used. An empty URI
 * selects the system proxy; a given URI becomes a WebProxy that bypasses local addresses. A URI
 * that System.Uri cannot parse throws UriFormatException.
 */
using System;
using System.Net;

namespace TorvaNia.Installer.Common.Proxy
{
    public static class WebProxyFactory
    {
        public static IWebProxy Create(string proxyUri, string proxyUserName, string proxyPassword)
        {
            if (string.IsNullOrEmpty(proxyUri))
            {
                TempLogger.Instance.Write($"Using system proxy settings.", LogRecType.Info);
            }
            else
            {
                TempLogger.Instance.Write($"Using proxy '{proxyUri}'.", LogRecType.Info);
            }

            var proxy = !string.IsNullOrEmpty(proxyUri) ? new WebProxy(new Uri(proxyUri), true) : WebRequest.GetSystemWebProxy();
            // Explicit credentials are set only when both user name and password are non-empty;
            // otherwise the current user's default credentials are sent.
            if (!string.IsNullOrEmpty(proxyUserName) && !string.IsNullOrEmpty(proxyPassword))
            {
                proxy.Credentials = new NetworkCredential(proxyUserName, proxyPassword);
            }
            else
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
            }

            return proxy;
        }
    }
}
