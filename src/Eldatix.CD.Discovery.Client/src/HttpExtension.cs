using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Eldatix.CD.Discovery.Client
{
	/// <summary>
	/// JSON helpers used by DiscoveryClient. Both use Newtonsoft default settings, so the wire
	/// format follows ServiceInfo's serialization.
	/// </summary>
	internal static class HttpExtension
	{
		/// <summary>
		/// Sends a POST request with the specified value serialized as JSON in the request body.
		/// </summary>
		public static Task<HttpResponseMessage> PostAsJsonAsync(this HttpClient client, Uri requestUri, object value)
		{
			if (client == null)
				throw new ArgumentNullException(nameof(client));
			if (requestUri == null)
				throw new ArgumentNullException(nameof(requestUri));

			// A null value is not rejected and is sent as the JSON literal null.
			var content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
			return client.PostAsync(requestUri, content);
		}

		/// <summary>
		/// Reads and deserializes a JSON response to an object asynchronously.
		/// </summary>
		public static async Task<T> ReadAsAsync<T>(this HttpContent content)
		{
			if (content == null)
				throw new ArgumentNullException(nameof(content));

			string data = await content.ReadAsStringAsync();
			// Malformed JSON throws here and reaches the caller.
			return JsonConvert.DeserializeObject<T>(data);
		}
	}
}
