using System.Net.Http.Headers;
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
    }
}
