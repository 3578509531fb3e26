using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Simple.OData.Client;

namespace Eldatix.TorvaNia.Infrastructure.OData
{
    /// <summary>
    /// An OData client for one service root that sends the configured bearer token with every request.
    /// </summary>
    public class ODataClient
    {
        public ODataClient(ODataClientConfiguration configuration)
        {
            Configuration = configuration;
            Client = new Simple.OData.Client.ODataClient(new ODataClientSettings
            {
                BaseUri = configuration.BaseUri,
                RequestTimeout = configuration.RequestTimeout ?? TimeSpan.Zero,
                BeforeRequest = request =>
                {
                    var accessToken = configuration.AccessToken;
                    if (string.IsNullOrEmpty(accessToken) && configuration.TokenProvider != null && configuration.Authentication != null)
                    {
                        accessToken = configuration.TokenProvider.GetAccessTokenAsync(configuration.Authentication.ClientId, configuration.Authentication.Scope).Result;
                    }
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    }
                    configuration.BeforeRequestEventHandler?.Invoke(request);
                }
            });
        }

        public ODataClientConfiguration Configuration { get; }

        public IODataClient Client { get; }

        /// <summary>
        /// Posts the item to the entity set named after its type and returns the entry the service created.
        /// </summary>
        public Task<T> CreateItemAsync<T>(T item) where T : class
        {
            return Client.For<T>().Set(item).InsertEntryAsync();
        }

        /// <summary>
        /// Patches the entry with the item's Id in the entity set named after its type and returns the updated entry.
        /// </summary>
        public Task<T> UpdateItemAsync<T>(T item) where T : class
        {
            return Client.For<T>().Set(item).UpdateEntryAsync();
        }

        /// <summary>
        /// A request the service refused surfaces as an HttpRequestException whose message is the service's answer
        /// (its error text) rather than the bare status code.
        /// </summary>
        public static async Task<T> WrapODataClientExceptionAsync<T>(Func<Task<T>> action)
        {
            try
            {
                return await action().ConfigureAwait(false);
            }
            catch (WebRequestException ex)
            {
                throw new HttpRequestException(string.IsNullOrEmpty(ex.Response) ? ex.Message : ex.Response, ex);
            }
        }

        /// <summary>
        /// A request the service refused surfaces as an ODataException (a NotFoundException for 404)
        /// that carries the status and the service's answer.
        /// </summary>
        public static async Task<T> WrapODataRequestExceptionAsync<T>(Func<Task<T>> action)
        {
            try
            {
                return await action().ConfigureAwait(false);
            }
            catch (WebRequestException ex)
            {
                if (ex.Code == System.Net.HttpStatusCode.NotFound)
                {
                    throw new NotFoundException(ex.Response, ex);
                }

                throw new ODataException(ex.Code, ex.Response, ex);
            }
        }
    }
}
