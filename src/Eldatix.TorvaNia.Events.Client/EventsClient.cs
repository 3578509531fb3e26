using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Events.Client
{
    /// <summary>
    /// Posts the events as JSON to {AdministrationBaseUri}/Events/ClientEvents?customerId={customerId}
    /// with the terminal's synchronization token. A non-success status throws HttpRequestException.
    /// </summary>
    internal sealed class EventsClient : IEventsClient
    {
        public async Task PostClientEventsAsync(ClientEvent[] events, int customerId, CancellationToken cancellationToken)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("synchronization_client", "synchronization_api", cancellationToken).ConfigureAwait(false);
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/Events/");

                using (var content = new StringContent(JsonConvert.SerializeObject(events), Encoding.UTF8, "application/json"))
                {
                    var response = await client.PostAsync($"ClientEvents?customerId={customerId}", content, cancellationToken).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                }
            }
        }
    }
}
