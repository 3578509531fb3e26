using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Reporting.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Reporting.Client
{
	/// <summary>
	/// Queries the reporting module under {baseUri}/Reporting/ with the admin portal token. A non-success status throws
	/// HttpRequestException.
	/// </summary>
	public sealed class ReportingClient : IReportingClient
	{
		private const string ReportsWithCustomFieldsEndpoint = "/Reporting/reports/WithCustomFields";
		private readonly string _baseUri;

		public ReportingClient(string baseUri)
		{
			_baseUri = baseUri;
		}

		public async Task<IEnumerable<ReportProxy>> GetReportsWithCustomFieldsAsync(IEnumerable<string> customFieldIds)
		{
			var token = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").ConfigureAwait(false);
			using (var client = HttpClientProxyFactory.Create())
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
				var content = new StringContent(JsonConvert.SerializeObject(customFieldIds.ToArray()), System.Text.Encoding.UTF8, "application/json");
				var response = await client.PostAsync(_baseUri + ReportsWithCustomFieldsEndpoint, content).ConfigureAwait(false);
				response.EnsureSuccessStatusCode();
				return JsonConvert.DeserializeObject<IEnumerable<ReportProxy>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false))
					?? Enumerable.Empty<ReportProxy>();
			}
		}
	}
}
