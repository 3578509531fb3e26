using System;
using IdentityModel.Client;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TorvaNia.Installer.Common.Proxy;

namespace TorvaNia.Installer
{
    /// <summary>
    /// Helper class for requesting token through the configured proxy, with credentials posted in the request body
    /// </summary>
    public class TokenClientCustom : TokenClient
    {
        /// <summary>
        /// Hands the base class an HttpClient built here, so the proxy settings apply to the token
        /// request.
        /// </summary>
        public TokenClientCustom(string address, string clientId, string secret, ProxySettings settings)
        : base(CreateClient(address, settings), new TokenClientOptions { Address = address, ClientId = clientId, ClientSecret = secret, ClientCredentialStyle = ClientCredentialStyle.PostBody })
        {
        }

        public Task<TokenResponse> RequestClientCredentialsAsync(string scope)
        {
            return RequestClientCredentialsTokenAsync(scope);
        }

        private static HttpClient CreateClient(string address, ProxySettings settings)
        {
            var httpClientHandler = new HttpClientHandler();
            // With null settings the handler keeps its defaults and no explicit proxy is set.
            if (settings != null)
            {
                httpClientHandler.Proxy = WebProxyFactory.Create(
                    HttpClientProxyFactory.ProxyUri(settings.Host, settings.Port), 
                    settings.UserName, 
                    settings.Password);
                httpClientHandler.UseProxy = true;
            }
            // BaseAddress is the full token URL, query string included.
            var client = new HttpClient(httpClientHandler) 
            { 
                BaseAddress = new Uri(address)
            };
            // Accept is reset so that only JSON is requested from the token endpoint.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
