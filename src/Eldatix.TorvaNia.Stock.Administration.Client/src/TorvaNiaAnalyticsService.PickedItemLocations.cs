/*
 * Reads the overview of picked items from the stock administration service and maps each reported
 * row onto a PickedItemsOverviewProxy. The HttpClient is created lazily on first use with the
 * token captured by the constructor, then reused. Rows come back as loose key/value dictionaries,
 * which are filtered by their Level value and renamed field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Administration.Client.Extensions;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    internal sealed class PickedItemLocationsClient : IPickedItemLocationsClient
    {
        private readonly Lazy<HttpClient> _lazyHttpClient;

        private HttpClient HttpClient => _lazyHttpClient.Value;

        internal PickedItemLocationsClient(string accessToken)
        {
            _lazyHttpClient = new Lazy<HttpClient>(() =>
            {
                var httpClient = HttpClientProxyFactory.Create();
                httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/StockAdministration/");
                httpClient.SetBearerToken(accessToken);
                return httpClient;
            });
        }

        public async Task<IEnumerable<PickedItemsOverviewProxy>> Get()
        {
            // An empty anonymous object serializes to {}, so the POST carries no filters.
            var requestBody = new
            {
            };
            
            var result = await HttpClient.PostAsync("Items/PickedItemsOverviews", new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"))
                .ConfigureAwait(false);
            result.EnsureSuccessStatusCode();

            // Only rows with a Level key whose value converts to a non-zero int are kept; a
            // missing Level, or a null one (Convert.ToInt32 gives 0), drops the row. ToArray fixes
            // the filtered rows, but Select stays lazy, so proxies are built each time the caller
            // enumerates. Quantity is read with .Value, so enumeration throws if AsInt yields null
            // for a kept row.
            return JsonConvert.DeserializeAnonymousType(await result.Content.ReadAsStringAsync().ConfigureAwait(false), new { value = new Dictionary<string, object>[0] })
                .value
                .Where(x => x.Any(k => k.Key == "Level" && Convert.ToInt32(k.Value) != 0))
                .ToArray()
                .Select(x => new PickedItemsOverviewProxy()
                {
                    Id = x.AsString("Id"),
                    ItemId = x.AsString("ItemId"),
                    ItemDescription = x.AsString("ItemDescription"),
                    PhysicalLocation = x.AsString("DefinitionValue"),
                    PhysicalLocationType = x.AsString("StepName"),
                    Quantity = x.AsInt("Quantity").Value,
                    PickedByFullName = x.AsString("PickedBy"),
                    PickedByUserName = x.AsString("PickedByUserName"),
                    PickedOn = x.AsDateTimeOffset("PickedOn"),
                    LoanTimeEnds = x.AsDateTimeOffset("LoanTimeEnds"),
                });
        }
    }
}
