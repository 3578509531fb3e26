using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Catalog.Client
{
    public interface ICatalogClientFactory
    {
        CatalogClient Create();
    }

    public class CatalogClientFactory : ICatalogClientFactory
    {
        public CatalogClient Create() => new CatalogClient();
    }

    /// <summary>
    /// Web API calls to the catalog module under {AdministrationBaseUri}/Catalog/, with the admin portal token.
    /// A non-success status throws HttpRequestException.
    /// </summary>
    public class CatalogClient
    {
        internal CatalogClient()
        {
        }

        /// <summary>
        /// The content of a document that was imported from the catalog entry <paramref name="catalogId"/>, found by
        /// its path there. The caller disposes the stream.
        /// </summary>
        public async Task<Stream> GetCatalogDocumentStreamAsync(string catalogId, string path)
        {
            var response = await GetAsync($"Items('{Uri.EscapeDataString(catalogId)}')/Documents?path={Uri.EscapeDataString(path ?? string.Empty)}").ConfigureAwait(false);
            var stream = new MemoryStream();
            await response.Content.CopyToAsync(stream).ConfigureAwait(false);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The catalog ids of the items the catalog relates to the entry <paramref name="catalogId"/>.
        /// </summary>
        public async Task<IEnumerable<string>> GetMatchingItems(string catalogId)
        {
            var response = await GetAsync($"Items('{Uri.EscapeDataString(catalogId)}')/MatchingItems").ConfigureAwait(false);
            return JsonConvert.DeserializeObject<string[]>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        private static async Task<HttpResponseMessage> GetAsync(string relativeUri)
        {
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").ConfigureAwait(false);
            using (var client = HttpClientProxyFactory.Create())
            {
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri($"{ConnectivitySettings.Instance.AdministrationBaseUri}/Catalog/");
                var response = await client.GetAsync(relativeUri, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return response;
            }
        }
    }
}
