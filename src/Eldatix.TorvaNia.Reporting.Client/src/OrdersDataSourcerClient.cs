/*
 * Fetches ordered-item totals from the administration service's orders-data endpoint.
 * GetOrderedItemsAsync builds a JSON query, and the private GetAsync posts it and deserializes the
 * rows into OrderedItemProxy objects. The authenticated HttpClient is created lazily on the first
 * request and disposed only if it was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Reporting.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Reporting.Client
{
	public sealed class OrdersDataSourcerClient : IOrdersDataSourceClient, IDisposable
	{
		private const string Endpoint = "/Reporting/reports/OrdersData/GetData";
		private readonly Lazy<HttpClient> _lazyClient;

		private HttpClient HttpClient => _lazyClient.Value;

		/// <summary>
		/// A null token, the default, makes the client fetch one from the admin-portal token
		/// provider when it is first used.
		/// </summary>
		public OrdersDataSourcerClient(string accessToken = null)
		{
			_lazyClient = new Lazy<HttpClient>(() => CreateHttpClient(accessToken), true);
		}

		public Task<IEnumerable<OrderedItemProxy>> GetOrderedItemsAsync(DateTimeOffset from)
		{
			// Limits orders by OrderDate, sending the given date under the Custom key, and to
			// status Active or Closed. It returns only the ItemExternalId column and asks the
			// service to sum TotalPrice and Quantity.
			var parameters = new
			{
				filters = new Dictionary<string, IEnumerable<object>>
				{
					{ "OrderDate", new object[]{ JObject.FromObject(new{ key = "Custom", value = from }) } },
					{ "TranslatedOrderStatus.Value", new object[]
						{
							JObject.FromObject(new{ key = "Active", value = "Active" }),
							JObject.FromObject(new{ key = "Closed", value = "Closed" })
						}
					}
				},
				columns = new[]{ "ItemExternalId" },
				aggregation = new[]
				{
					JObject.FromObject(new{ NextAggregationFunc = "Sum", NextAggregationColumnName="TotalPrice" }),
					JObject.FromObject(new{ NextAggregationFunc = "Sum", NextAggregationColumnName="Quantity" }),
				}
			};

			return GetAsync<OrderedItemProxy>(parameters);
		}

		private async Task<IEnumerable<T>> GetAsync<T>(object parameter)
		{
			var content = new StringContent(JsonConvert.SerializeObject(parameter), System.Text.Encoding.UTF8, "application/json");
			var message = new HttpRequestMessage(HttpMethod.Post, ConnectivitySettings.Instance.AdministrationBaseUri + Endpoint) { Content = content };

			// Falls back to en-US when the current principal yields no locale.
			message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Thread.CurrentPrincipal.GetLocale() ?? "en-US"));
			var response = await HttpClient.SendAsync(message);

			response.EnsureSuccessStatusCode();
			// Rows are deserialized into OrderedItemProxy objects rather than dynamic objects. A
			// non-success status has already thrown above.
			return JsonConvert.DeserializeObject<IEnumerable<T>>(await response.Content.ReadAsStringAsync());
		}

		private static HttpClient CreateHttpClient(string accessToken)
		{
			var client = HttpClientProxyFactory.Create();
			// Blocks on the token provider when no token was passed. The Lazy wrapper makes this
			// run once per instance.
			var token = accessToken ?? TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

			return client;
		}

		public void Dispose()
		{
			if (_lazyClient.IsValueCreated)
			{
				HttpClient?.Dispose();
			}
		}
	}
}
