using System;
using System.Net;

namespace Eldatix.TorvaNia.Azure.Extensions;

/// <summary>
/// Builds a web proxy from host, port and optional credentials.
/// </summary>
public static class WebProxyFactory
{
  public static IWebProxy Create(string proxyHost, int proxyPort, string proxyUserName, string proxyPassword)
  {
    var host = proxyHost.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? proxyHost : "http://" + proxyHost;
    var proxy = new WebProxy(new Uri($"{host}:{proxyPort}"), true);

    proxy.Credentials = !string.IsNullOrEmpty(proxyUserName) && !string.IsNullOrEmpty(proxyPassword)
      ? new NetworkCredential(proxyUserName, proxyPassword)
      : CredentialCache.DefaultCredentials;

    return proxy;
  }
}
