using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using Microsoft.Extensions.DependencyInjection;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    /// <summary>
    /// Settings of the typed HTTP clients that call the application APIs.
    /// </summary>
    internal static class HttpClientBuilderExtensions
    {
        /// <summary>
        /// Accepts any server certificate (the application APIs of an on-premise installation
        /// run with self-signed certificates).
        /// </summary>
        public static IHttpClientBuilder IgnoreInvalidCertificates(this IHttpClientBuilder builder)
        {
            return builder.ConfigurePrimaryHttpMessageHandler((handler, _) =>
            {
                switch (handler)
                {
                    case HttpClientHandler httpClientHandler:
                        httpClientHandler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
                        break;
                    case SocketsHttpHandler socketsHttpHandler:
                        socketsHttpHandler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
                        break;
                }
            });
        }

        /// <summary>
        /// Sends through the proxy of the portal's connectivity settings, when one is set.
        /// </summary>
        public static IHttpClientBuilder ConfigureProxy(this IHttpClientBuilder builder)
        {
            return builder.ConfigurePrimaryHttpMessageHandler((handler, serviceProvider) =>
            {
                var connectivity = serviceProvider.GetRequiredService<IIdentityServerModuleSettings>().Connectivity;
                if (string.IsNullOrEmpty(connectivity?.ProxyHost) || connectivity.GetProxyPort() == 0)
                {
                    return;
                }

                var proxy = new WebProxy(connectivity.ProxyHost, connectivity.GetProxyPort())
                {
                    BypassList = connectivity.ProxyBypassAddresses?.Split(';', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>(),
                    Credentials = string.IsNullOrEmpty(connectivity.ProxyUserName) ? null : new NetworkCredential(connectivity.ProxyUserName, connectivity.ProxyPassword)
                };

                switch (handler)
                {
                    case HttpClientHandler httpClientHandler:
                        httpClientHandler.Proxy = proxy;
                        httpClientHandler.UseProxy = true;
                        break;
                    case SocketsHttpHandler socketsHttpHandler:
                        socketsHttpHandler.Proxy = proxy;
                        socketsHttpHandler.UseProxy = true;
                        break;
                }
            });
        }
    }
}
