using System;
using System.Linq;
using System.Net;

using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Security.Proxy
{
    /// <summary>
    /// Builds the web proxy from ConnectivitySettings; null when no proxy host and port are set.
    /// </summary>
    public static class WebProxyFactory
    {
        public static IWebProxy Create()
        {
            var settings = ConnectivitySettings.Instance;
            if (string.IsNullOrEmpty(settings?.ProxyHost) || settings.GetProxyPort() == 0)
            {
                return null;
            }

            var host = settings.ProxyHost.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? settings.ProxyHost : "http://" + settings.ProxyHost;
            var bypassList = (settings.ProxyBypassAddresses ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
            var proxy = new WebProxy(new Uri($"{host}:{settings.GetProxyPort()}"), true, bypassList);

            if (!string.IsNullOrEmpty(settings.ProxyUserName) && !string.IsNullOrEmpty(settings.ProxyPassword))
            {
                proxy.Credentials = new NetworkCredential(settings.ProxyUserName, settings.ProxyPassword);
            }
            else
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
            }

            return proxy;
        }
    }
}
